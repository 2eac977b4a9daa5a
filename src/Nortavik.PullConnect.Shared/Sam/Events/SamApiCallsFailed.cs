/*
 * Failure event naming the organization and batch whose SAM API calls failed.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.Sam.Events
{
    public class SamApiCallsFailed : FailedEventMessageBase
    {
        public string OrganizationId { get; set; }
        public string BatchId { get; set; }
    }
}
