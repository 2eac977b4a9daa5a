/*
 * Reports which contexts of one batch succeeded and which failed. Both lists start empty, so
 * Required only fails if a caller sets one to null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Nortavik.PullConnect.Shared.JalvaVan.Models
{
    public class JalvaVanCompleteRequest
    {
        [Required(AllowEmptyStrings = false)]
        public string BatchId { get; set; }

        [Required]
        public IList<JalvaVanSuccessState> Succeeded { get; set; } = new List<JalvaVanSuccessState>();

        [Required]
        public IList<JalvaVanFailedState> Failed { get; set; } = new List<JalvaVanFailedState>();
    }
}
