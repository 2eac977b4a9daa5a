/*
 * Command message carrying the organization and batch for which a SAM synchronization starts.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.Sam.Commands
{
    public class StartSamSyncCommand : CommandMessage
    {
        public string OrganizationId { get; set; }
        public string BatchId { get; set; }
    }
}
