namespace Nortavik.Vastgoeddata.Identity.Shared.Constants
{
    public static class ClientConstants
    {
        public const string NortavikDigitalTwinClientId = "bryderdigitaltwin";
        public const string NortavikInternalAppsClientId = "bryderinternalapps";
        public const string BuildingUploadClientId = "buildingUpload";
        public const string NortavikTwinPortalClientId = "brydertwinportal";
        public const string EnergieNta8800ClientId = "energienta8800";
        /// <summary>
        /// Several client ids share the Vastgoeddata classification, so membership checks must test
        /// the whole array.
        /// </summary>
        public static readonly string[] VastgoeddataClientIds = { "avdmvc", "vabivastgoeddata" };
    }
}
