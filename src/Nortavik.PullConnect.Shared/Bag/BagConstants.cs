/*
 * Holds the Bag flow's public queue names and its internal blob folder names. Only this assembly's
 * path builder joins the folder names into batch paths.
 */
namespace Nortavik.PullConnect.Shared.Bag
{
    public static class BagConstants
    {
        public static class Queues
        {
            public const string BagStartSync = "bag-start-sync";
            public const string BagMutatiesDownloadedAndProcessed = "bag-mutaties-downloaded-and-processed";
        }

        internal static class Blobs
        {
            internal const string RootFolder = "bag";
            internal const string BatchFolderPrefix = "batch-";
        }
    }
}
