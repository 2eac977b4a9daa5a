/*
 * Event carrying an organization id and a batch id. Both must be non-blank when data annotation
 * validation runs, since Required here also rejects whitespace-only values.
 */
using System.ComponentModel.DataAnnotations;
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.Bag.Events
{
    public class BagSynchronizationStarted : EventMessage
    {
        [Required(AllowEmptyStrings = false)]
        public string OrganizationId { get; set; }

        [Required(AllowEmptyStrings = false)]
        public string BatchId { get; set; }
    }
}
