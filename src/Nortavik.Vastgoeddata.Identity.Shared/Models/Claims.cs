/*
 * Names the claim type strings that tokens carry, as public static fields.
 * BuildingCloudTokenService matches JWT claims against Role and KlantId, so changing either value
 * changes which claims those lookups find.
 */
namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    public static class Claims
    {
        //https://docs.microsoft.com/nl-nl/dotnet/api/system.security.claims.claimtypes?view=net-5.0#fields

        public static string Role = "role";
        public static string Module = "module";
        public static string ExterneModule = "externe_module";
        /// <summary>
        /// The claim value must be an integer string, because GetKlantIdFromToken converts it with
        /// Convert.ToInt32.
        /// </summary>
        public static string KlantId = "klantId";
        public static string Permission = "permission";

        public static string Email = "email";
        public static string Name = "name";
        public static string OrganizationId = "organization_id";
        public static string ClientId = "client_id";
        public static string Taal = "taal";
        public static string ProfileId = "profileId";
        public static string KlantType = "klantType";

        public static string OrganizationType = "organization_type";
    }


}
