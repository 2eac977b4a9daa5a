/*
 * Holds the SAM flow's blob folder names, configuration keys and queue names. SamBlobPathFactory
 * joins the folder names into paths under sam/batch-{id}/.
 */
namespace Nortavik.PullConnect.Shared.Sam
{
    public static class SamConstants
    {
        public static class Blobs
        {
            public const string RootFolder = "sam";
            public const string BatchFolderPrefix = "batch-";
            public const string ApiResponseFolder = "api-response";
            public const string ApiResponseExtractedFolder = "api-response-extracted";
            public const string PropertyInfoFolder = "property-info";
            public const string ComplexesFolder = "complexes";
            public const string RentalUnitsFolder = "rental-units";
        }

        public static class Configuration
        {
            /// <summary>
            /// Spelled out as a literal, this gives PullConnect:Sam, the same section nesting the
            /// other configuration keys use.
            /// </summary>
            public const string Section = "PullConnect:Sam";
            private const string PathSeparator = ":";
            private const string PathPrefix = Section + PathSeparator;
            /// <summary>
            /// Resolves to PullConnect:Sam:StartSyncAllSamCustomers:Schedule. A const interpolated
            /// string like this one needs C# 10 or later.
            /// </summary>
            public const string StartSyncAllSamCustomersScheduleSetting = $"{PathPrefix}StartSyncAllSamCustomers:Schedule";
            /// <summary>
            /// TemporaryDataCleanUpSection resolves to PullConnect:Sam:TemporaryDataCleanUp, and
            /// the schedule key below adds :Schedule to it.
            /// </summary>
            public const string TemporaryDataCleanUpSection = PathPrefix + "TemporaryDataCleanUp";
            public const string TemporaryDataCleanupSchedule = TemporaryDataCleanUpSection + ":Schedule";
        }

        public static class Queues
        {
            public const string SamStartSync = "sam-start-sync";
            public const string SamGetExport = "sam-get-export";
            public const string CleanupTemporaryData = "sam-cleanup-temporary-data";
        }
    }
}
