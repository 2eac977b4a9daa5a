/*
 * Defines role name strings that are compared with token role claims, plus All, a read-only list
 * of the eleven role names. Three of them are static fields and eight are constants.
 */
using System.Collections.ObjectModel;

namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    public static class Roles
    {
        #region Bestaande rollen uit meta-data database
        // Deze zijn later nog verwrijderd / vervangen door deze nieuwe rolen:
        // Administrator
        // ClientManager
        // ClientViewer
        // SolutionPartnerProjectManager
        // SolutionPartnerPlanner
        // ProductionPartnerProjectManager
        // ProductionPartnerDrafter

        public static string GardavikAdmin = "Gardavik admin";
        /// <summary>
        /// Static and not const, so its value is read when All is built during type initialization.
        /// </summary>
        public static string VastgoeddataGebruiker = "Vastgoeddata gebruiker";
        #endregion

        /// <summary>
        /// Rol voor koppeling-accounts in Vastgoeddata omgeving.
        /// </summary>
        public static string Koppeling = "Koppeling";

        // Rollen van het externe platform
        public const string AdministratorSuperUser = "Administrator Super User";
        public const string AdministratorSupportEngineer = "Administrator Support Engineer";
        public const string ClientManager = "Client Manager";
        public const string ClientViewer = "Client Viewer";
        public const string SolutionPartnerProjectManager = "Solution Partner Project Manager";
        public const string SolutionPartnerPlanner = "Solution Partner Planner";
        public const string ProductionPartnerProjectManager = "Production Partner Project Manager";
        public const string ProductionPartnerDrafter = "Production Partner Drafter";

        /// <summary>
        /// Static field initializers run in textual order, so All must stay below GardavikAdmin,
        /// VastgoeddataGebruiker and Koppeling. If it moved above them, it would capture null for
        /// those three. The constants are not affected by this order.
        /// </summary>
        public static readonly ReadOnlyCollection<string> All = new ReadOnlyCollection<string>(new[]
        {
            GardavikAdmin,
            VastgoeddataGebruiker,
            Koppeling,

            AdministratorSuperUser,
            AdministratorSupportEngineer,
            ClientManager,
            ClientViewer,
            SolutionPartnerProjectManager,
            SolutionPartnerPlanner,
            ProductionPartnerProjectManager,
            ProductionPartnerDrafter
        });
    }
}
