/*
 * Blob lifetime choices. None, the zero default, gets no tag from PullConnectBlobTags.
 */
namespace Nortavik.PullConnect.Shared
{
    public enum BlobTimeToLive
    {
        None = 0,
        OneTimeUse,
        ShortTermUse,
    }
}
