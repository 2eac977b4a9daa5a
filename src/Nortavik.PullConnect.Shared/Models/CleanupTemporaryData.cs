/*
 * Command message naming only the organization whose temporary data is to be cleaned up.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.Models
{
    public class CleanupTemporaryData : CommandMessage
    {
        public string OrganizationId { get; set; }
    }
}
