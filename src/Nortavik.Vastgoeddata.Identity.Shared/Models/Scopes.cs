/*
 * Defines fourteen scope name strings as public static fields, plus All, a read-only list holding
 * each of them once in declaration order.
 */
using System.Collections.ObjectModel;

namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    public static class Scopes
    {
        public static string MediaService = "mediaservice";
        public static string AdresService = "adresservice";
        public static string VastgoeddataService = "vastgoeddataservice";
        public static string GeoService2D = "2dgeoservice";
        public static string BuildingviewerDataservice = "buildingviewerdataservice";
        public static string AssetsVastgoeddata = "assetsvastgoeddata";
        public static string LodModelService = "lodmodelservice";
        public static string IdentityService = "identityservice";
        public static string DatakwaliteitService = "datakwaliteitservice";
        public static string Vastgoeddata = "vastgoeddata";
        public static string FloorplanGenerate = "floorplangenerate";
        public static string BuildingUpload = "buildingupload";
        public static string NortavikTwinPortal = "brydertwinportal";
        public static string PullConnectEnergieNta8800 = "pullconnectenergienta8800";
        
        /// <summary>
        /// Built once during type initialization from the values the fields hold at that moment. It
        /// must stay declared after all fourteen fields; otherwise static initializer order would
        /// put nulls into it.
        /// </summary>
        public static readonly ReadOnlyCollection<string> All = new ReadOnlyCollection<string>(new []
        {
            MediaService,
            AdresService,
            VastgoeddataService,
            GeoService2D,
            BuildingviewerDataservice,
            AssetsVastgoeddata,
            LodModelService,
            IdentityService,
            DatakwaliteitService,
            Vastgoeddata,
            FloorplanGenerate,
            BuildingUpload,
            NortavikTwinPortal,
            PullConnectEnergieNta8800
        });
    }
}
