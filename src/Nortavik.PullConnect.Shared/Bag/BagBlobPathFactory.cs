/*
 * Builds the blob path of a Bag batch's upload state file. For example, batch id 42 gives
 * bag/batch-42/_upload-state.json.
 */
using static Nortavik.PullConnect.Shared.Bag.BagConstants.Blobs;

namespace Nortavik.PullConnect.Shared.Bag
{
    public class BagBlobPathFactory
    {
        public static string GetUploadStatePath(string batchId) {
            return $"{RootFolder}/{BatchFolderPrefix}{batchId}/_upload-state.json";
        }
    }
}
