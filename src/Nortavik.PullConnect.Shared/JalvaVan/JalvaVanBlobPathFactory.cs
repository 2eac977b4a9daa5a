using static Nortavik.PullConnect.Shared.JalvaVan.JalvaVanConstants.Blobs;

namespace Nortavik.PullConnect.Shared.JalvaVan
{
    public static class JalvaVanBlobPathFactory
    {
        public static string GetBatchPath(string batchId) {

            //energienta8800/batch-{guid}
            var path = RootFolder + "/" + BatchFolderPrefix + batchId;
            return path;
        }

        public static string GetColumnsPath(string batchId, string context, string fileExtension) {

            //energienta8800/batch-{guid}/{context}/.columns{fileExtension}

            var path = $"{RootFolder}/{BatchFolderPrefix}{batchId}/{context}/{ ColumnsFile }{fileExtension}";
            return path;
        }

        public static string GetSubRecordSetPath(string batchId, string context, int subRecordSetIndex, string fileExtension) {

            //energienta8800/batch-{guid}/{context}/sub-recordset-{subRecordSetIndex:D6}{fileExtension}
            var formattedSubRecordSetIndex = subRecordSetIndex.ToString("D6");
            var path = $"{RootFolder}/{BatchFolderPrefix}{batchId}/{context}/{ SubRecordSetFilePrefix }{formattedSubRecordSetIndex}{fileExtension}";
            return path;
        }

        public static string GetBatchStatisticPath(string batchId, string context) {

            //energienta8800/batch-{guid}/{context}/.upload-statistics.json
            var path = $"{RootFolder}/{BatchFolderPrefix}{batchId}/{context}/{ UploadStatisticsFile }";
            return path;
        }

        public static string GetIntermediateSynchronizationStatePath(string batchId) {

            //energienta8800/batch-{guid}/.upload-synchronization-state.json
            var path = $"{RootFolder}/{BatchFolderPrefix}{batchId}/.upload-synchronization-state.json";
            return path;
        }

        public static string GetMultipleUnitIdsCheckResultPath(string batchId) {

            //energienta8800/batch-{guid}/.multiple-unitids-check-result.json
            var path = $"{RootFolder}/{BatchFolderPrefix}{batchId}/.multiple-unitids-check-result.json";
            return path;
        }

        public static string GetSetupAEPullconnectPath() {

            //setup-ae-pullconnect
            var path = "setup-ae-pullconnect";
            return path;
        }
    }
}
