/*
 * Builds the blob paths of a SAM batch, all under sam/batch-{batchId}/, using folder names from
 * SamConstants.Blobs. The paths are grouped into three nested classes: Api for files in
 * api-response, ApiExtracted for files in api-response-extracted, and PropertyInfo for numbered
 * parts in property-info. Every path except the complex path is built from the batch id and fixed
 * names. The complex path also takes caller text, which first goes through FormatBlobName so that
 * it stays a single name segment.
 */
using System;
using System.Text.RegularExpressions;
using static Nortavik.PullConnect.Shared.Sam.SamConstants.Blobs;

namespace Nortavik.PullConnect.Shared.Sam
{
    public class SamBlobPathFactory
    {
        /// <summary>
        /// Matches each backslash, each forward slash, and a run of one or more dots at the end of
        /// the text.
        /// </summary>
        private static readonly Regex InvalidBlobNameCharPattern = new(@"\\|\/|\.+$", RegexOptions.Singleline | RegexOptions.Compiled);

        public static class Api
        {
            /// <summary>
            /// Each Api method points at one fixed file name in the batch's api-response folder, so
            /// a second write for the same batch targets the same blob.
            /// </summary>
            public static string GetMessageBundleExportPath(string batchId) =>
                $"{RootFolder}/{BatchFolderPrefix}{batchId}/{ApiResponseFolder}/message-bundle-export.json";

            public static string GetComplexesPolicyExportPath(string batchId) =>
                $"{RootFolder}/{BatchFolderPrefix}{batchId}/{ApiResponseFolder}/complexes-policy-export.json";

            public static string GetPolicyExportPath(string batchId) =>
                $"{RootFolder}/{BatchFolderPrefix}{batchId}/{ApiResponseFolder}/policy-export.json";

            public static string GetRentalUnitsAddressesPath(string batchId) =>
                $"{RootFolder}/{BatchFolderPrefix}{batchId}/{ApiResponseFolder}/rental-units-addresses.json";
        }

        public static class ApiExtracted
        {
            public static string GetResourcesPath(string batchId) =>
                $"{RootFolder}/{BatchFolderPrefix}{batchId}/{ApiResponseExtractedFolder}/resources.bin.br";

            public static string GetUnitIdByComplexPath(string batchId) =>
                $"{RootFolder}/{BatchFolderPrefix}{batchId}/{ApiResponseExtractedFolder}/unit-ids-by-complex.bin.br";

            /// <summary>
            /// Only this path puts caller text into a name. Cleaning the complex id keeps a slash
            /// inside it from adding a folder level.
            /// </summary>
            public static string GetComplexPath(string batchId, string complexId) =>
                $"{RootFolder}/{BatchFolderPrefix}{batchId}/{ApiResponseExtractedFolder}/{ComplexesFolder}/{FormatBlobName(complexId)}.json";

            /// <summary>
            /// The part index is zero-padded to six digits. For example, part 12 gives
            /// rental-units/part_000012.json.
            /// </summary>
            public static string GetRentalUnitsPath(string batchId, int partIndex) =>
                $"{RootFolder}/{BatchFolderPrefix}{batchId}/{ApiResponseExtractedFolder}/{RentalUnitsFolder}/part_{partIndex:D6}.json";

            public static string GetPolicyLabelsPath(string batchId) =>
                $"{RootFolder}/{BatchFolderPrefix}{batchId}/{ApiResponseExtractedFolder}/policy-labels.json";

            public static string GetMetadataPath(string batchId) =>
                $"{RootFolder}/{BatchFolderPrefix}{batchId}/{ApiResponseExtractedFolder}/_metadata.json";

            public static string GetRentalUnitAddressPerUnitIdPath(string batchId) =>
                $"{RootFolder}/{BatchFolderPrefix}{batchId}/{ApiResponseExtractedFolder}/rental-units-addresses.bin.br";
        }

        public static class PropertyInfo
        {
            /// <summary>
            /// Numbered the same way as the rental unit parts. For example, part 3 gives
            /// property-info/part_000003.json.
            /// </summary>
            public static string GetPath(string batchId, int partIndex) =>
                $"{RootFolder}/{BatchFolderPrefix}{batchId}/{PropertyInfoFolder}/part_{partIndex:D6}.json";

            /// <summary>
            /// Unlike the other paths it ends with a slash, so it works as a prefix that covers
            /// every part file GetPath builds for the batch.
            /// </summary>
            public static string GetRootPath(string batchId) =>
                $"{RootFolder}/{BatchFolderPrefix}{batchId}/{PropertyInfoFolder}/";
        }

        /// <summary>
        /// Each match becomes one underscore, so complex id a/b.. gives a_b_, since the two
        /// trailing dots form one match, and a\b gives a_b. Regex.Replace throws on a null text.
        /// </summary>
        private static string FormatBlobName(string text) =>
            InvalidBlobNameCharPattern.Replace(text, "_");
    }
}
