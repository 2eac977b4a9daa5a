using System.Collections.Generic;

namespace Nortavik.PullConnect.Shared
{
    public static class PullConnectBlobTags
    {
        public static bool TryCreate(BlobTimeToLive timeToLife, out KeyValuePair<string, string> ttlTag)
        {
            if (timeToLife == BlobTimeToLive.None)
            {
                ttlTag = default;
                return false;
            }
            else
            {
                ttlTag = new KeyValuePair<string, string>("TimeToLive", timeToLife.ToString("G"));
                return true;
            }
        }
    }
}
