/*
 * Settings for one context: a non-blank context name and query, and a non-null endpoint URI.
 * MaxChangesBySubSet has no validation attribute and is zero when not set.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Nortavik.PullConnect.Shared.JalvaVan.Models
{
    public class JalvaVanContextualConfiguration
    {
        [Required(AllowEmptyStrings = false)]
        public string Context { get; set; }

        [Required(AllowEmptyStrings = false)]
        public string Query { get; set; }

        [Required]
        public Uri Endpoint { get; set; }

        public int MaxChangesBySubSet { get; set; }
    }
}
