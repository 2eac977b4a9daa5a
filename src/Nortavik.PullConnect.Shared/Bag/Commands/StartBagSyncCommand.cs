/*
 * Command message carrying the organization id and batch id with which a Bag synchronization
 * starts.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.Bag.Commands
{
    public class StartBagSyncCommand : CommandMessage
    {
        public string OrganizationId { get; set; }
        public string BatchId { get; set; }
    }
}
