/*
 * Turns a BlobTimeToLive into a TimeToLive key/value tag. None gives a default pair and false, so
 * the caller adds no tag. Any other value gives its enum name, for example OneTimeUse, and true.
 */
using System.Collections.Generic;

namespace Nortavik.PullConnect.Shared
{
    public static class PullConnectBlobTags
    {
        public static bool TryCreate(BlobTimeToLive timeToLive, out KeyValuePair<string, string> ttlTag)
        {
            if (timeToLive == BlobTimeToLive.None)
            {
                ttlTag = default;
                return false;
            }
            else
            {
                ttlTag = new KeyValuePair<string, string>("TimeToLive", timeToLive.ToString("G"));
                return true;
            }
        }
    }
}
