/*
 * Failure event on FailedEventMessageBase that names the organization and batch whose Bag property
 * info upload failed.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.Bag.Events
{
    public class BagPropertyInfoUploadFailed : FailedEventMessageBase
    {
        public string OrganizationId { get; set; }
        public string BatchId { get; set; }
    }
}
