/*
 * Pairs a batch id with its per-context configurations. The list starts empty, not null.
 */
using System.Collections.Generic;

namespace Nortavik.PullConnect.Shared.JalvaVan.Models
{
    public class JalvaVanConfigurationResponse
    {
        public string BatchId { get; set; }

        public IList<JalvaVanContextualConfiguration> Configurations { get; set; } = new List<JalvaVanContextualConfiguration>();
    }
}
