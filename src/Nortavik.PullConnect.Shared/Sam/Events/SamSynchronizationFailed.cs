/*
 * Failure event naming the organization and batch whose SAM synchronization failed.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.Sam.Events
{
    public class SamSynchronizationFailed : FailedEventMessageBase
    {
        public string OrganizationId { get; set; }
        public string BatchId { get; set; }
    }
}
