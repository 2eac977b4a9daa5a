/*
 * Per-batch Bag upload record holding organization, batch, a unit count and a string-to-string map
 * of invalid ids, which starts empty rather than null.
 */
using System.Collections.Generic;

namespace Nortavik.PullConnect.Shared.Bag.Models
{
    public class BagUploadState
    {
        public string OrganizationId { get; set; }
        public string BatchId { get; set; }
        public int UnitCount { get; set; }
        public IDictionary<string, string> InvalidBagIds { get; set; } = new Dictionary<string, string>();
    }
}
