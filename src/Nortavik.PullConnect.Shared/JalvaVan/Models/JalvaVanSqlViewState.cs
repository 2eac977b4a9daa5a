/*
 * Per-context outcomes listed in JalvaVanCompleteRequest. A failure needs a non-blank error
 * message but may leave out its context. A success needs a non-blank context, and its Required
 * timestamp never fails, since a value type cannot be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Nortavik.PullConnect.Shared.JalvaVan.Models
{
    public class JalvaVanFailedState
    {
        public string Context { get; set; }

        [Required(AllowEmptyStrings = false)]
        public string ErrorMessage { get; set; }
    }

    public class JalvaVanSuccessState
    {
        [Required(AllowEmptyStrings = false)]
        public string Context { get; set; }

        [Required]
        public DateTimeOffset SynchronizationTimestamp { get; set; }
    }
}
