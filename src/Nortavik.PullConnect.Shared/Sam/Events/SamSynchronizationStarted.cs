/*
 * Event naming the organization and batch whose SAM synchronization started.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.Sam.Events
{
    public class SamSynchronizationStarted : EventMessage
    {
        public string OrganizationId { get; set; }
        public string BatchId { get; set; }
    }
}
