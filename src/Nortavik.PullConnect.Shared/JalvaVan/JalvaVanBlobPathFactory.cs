/*
 * Builds the blob paths of a JalvaVan batch under energienta8800/batch-{batchId}, taking folder
 * and file names from JalvaVanConstants.Blobs. Per-context files sit in a {context} subfolder: the
 * columns file, numbered sub-record sets and upload statistics. The synchronization state and the
 * unit-id check result sit directly in the batch folder. No path has a leading slash, and the last
 * method returns a fixed name outside the batch tree.
 */
using static Nortavik.PullConnect.Shared.JalvaVan.JalvaVanConstants.Blobs;

namespace Nortavik.PullConnect.Shared.JalvaVan
{
    public static class JalvaVanBlobPathFactory
    {
        /// <summary>
        /// Gives the batch folder without a trailing slash. For example, batch id abc gives
        /// energienta8800/batch-abc.
        /// </summary>
        public static string GetBatchPath(string batchId) {

            //energienta8800/batch-{guid}
            return RootFolder + "/" + BatchFolderPrefix + batchId;
        }

        /// <summary>
        /// The extension is appended straight after .columns, so a caller passing .json gets
        /// .columns.json and one passing json gets .columnsjson.
        /// </summary>
        public static string GetColumnsPath(string batchId, string context, string fileExtension) {

            //energienta8800/batch-{guid}/{context}/.columns{fileExtension}

            return $"{RootFolder}/{BatchFolderPrefix}{batchId}/{context}/{ColumnsFile}{fileExtension}";
        }

        /// <summary>
        /// The index is zero-padded to six digits. Index 7 with .json gives
        /// sub-recordset-000007.json, so names up to 999999 sort in index order.
        /// </summary>
        public static string GetSubRecordSetPath(string batchId, string context, int subRecordSetIndex, string fileExtension) {

            //energienta8800/batch-{guid}/{context}/sub-recordset-{subRecordSetIndex:D6}{fileExtension}
            return $"{RootFolder}/{BatchFolderPrefix}{batchId}/{context}/{SubRecordSetFilePrefix}{subRecordSetIndex:D6}{fileExtension}";
        }

        /// <summary>
        /// Uses the fixed statistics file name, so each context holds exactly one statistics blob
        /// per batch. Writing it again replaces the earlier one.
        /// </summary>
        public static string GetBatchStatisticPath(string batchId, string context) {

            //energienta8800/batch-{guid}/{context}/.upload-statistics.json
            return $"{RootFolder}/{BatchFolderPrefix}{batchId}/{context}/{UploadStatisticsFile}";
        }

        public static string GetIntermediateSynchronizationStatePath(string batchId) {

            //energienta8800/batch-{guid}/.upload-synchronization-state.json
            return $"{RootFolder}/{BatchFolderPrefix}{batchId}/.upload-synchronization-state.json";
        }

        public static string GetMultipleUnitIdsCheckResultPath(string batchId) {

            //energienta8800/batch-{guid}/.multiple-unitids-check-result.json
            return $"{RootFolder}/{BatchFolderPrefix}{batchId}/.multiple-unitids-check-result.json";
        }

        /// <summary>
        /// Returns a constant name that does not depend on any batch.
        /// </summary>
        public static string GetSetupAEPullconnectPath() {

            //setup-ae-pullconnect
            return "setup-ae-pullconnect";
        }
    }
}
