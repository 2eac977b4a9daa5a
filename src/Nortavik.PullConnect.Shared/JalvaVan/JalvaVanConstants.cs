namespace Nortavik.PullConnect.Shared.JalvaVan
{
    public static class JalvaVanConstants
    {
        /// <summary>
        /// These names make up stored blob paths. Existing blobs are only found again if the values
        /// stay the same.
        /// </summary>
        public static class Blobs
        {
            /// <summary>
            /// The name of the Blobs root folder.
            /// </summary>
            public const string RootFolder = "energienta8800";

            /// <summary>
            /// The name prefix of the Blobs batch folder.
            /// </summary>
            public const string BatchFolderPrefix = "batch-";

            /// <summary>
            /// The name prefix of the uploaded json sub record files.
            /// </summary>
            public const string SubRecordSetFilePrefix = "sub-recordset-";

            /// <summary>
            /// The name of the upload statistics json files.
            /// </summary>
            public const string UploadStatisticsFile = ".upload-statistics.json";

            /// <summary>
            /// The file extension is appended to this name, so it never ends in an extension of its
            /// own.
            /// </summary>
            public const string ColumnsFile = ".columns";
        }

        /// <summary>
        /// Producers and consumers must use exactly these queue names.
        /// </summary>
        public static class Queues
        {
            public const string SqlViewUploadCompleted = "jalvavan-sql-view-upload-completed";
            public const string CleanupTemporaryData = "jalvavan-cleanup-temporary-data";
        }

        public static class Configuration
        {
            /// <summary>
            /// The section is built on PullConnectConstants.Configuration.PathPrefix. ":" is the
            /// configuration key separator, so the schedule key ends in
            /// "JalvaVan:TemporaryDataCleanUp:Schedule".
            /// </summary>
            public const string Section = PullConnectConstants.Configuration.PathPrefix + "JalvaVan";
            private const string PathSeparator = ":";
            private const string PathPrefix = Section + PathSeparator;
            public const string TemporaryDataCleanUpSection = PathPrefix + "TemporaryDataCleanUp";
            public const string TemporaryDataCleanupSchedule = TemporaryDataCleanUpSection + ":Schedule";
        }
    }
}
