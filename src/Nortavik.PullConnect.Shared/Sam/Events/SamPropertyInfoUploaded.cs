/*
 * Event naming the organization and batch whose SAM property info was uploaded.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.Sam.Events
{
    public class SamPropertyInfoUploaded : EventMessage
    {
        public string OrganizationId { get; set; }
        public string BatchId { get; set; }
    }
}
