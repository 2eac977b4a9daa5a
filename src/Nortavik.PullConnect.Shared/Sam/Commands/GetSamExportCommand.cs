/*
 * Command message carrying the organization and batch for which a SAM export is fetched.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.Sam.Commands
{
    public class GetSamExportCommand : CommandMessage
    {
        public string OrganizationId { get; set; }
        public string BatchId { get; set; }
    }
}
