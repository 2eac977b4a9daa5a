/*
 * Event naming the organization and batch whose SAM synchronization completed.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.Sam.Events
{
    public class SamSynchronizationCompleted : EventMessage
    {
        public string OrganizationId { get; set; }
        public string BatchId { get; set; }
    }
}
