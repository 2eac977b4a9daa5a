/*
 * Event naming the organization and batch whose SAM API calls completed.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.Sam.Events
{
    public class SamApiCallsCompleted : EventMessage
    {
        public string OrganizationId { get; set; }
        public string BatchId { get; set; }
    }
}
