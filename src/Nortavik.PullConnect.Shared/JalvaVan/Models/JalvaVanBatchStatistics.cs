/*
 * Upload counts for one batch and context. RecordCount is a long, so it can go past the int range
 * that SubSetCount is limited to.
 */
namespace Nortavik.PullConnect.Shared.JalvaVan.Models
{
    public class JalvaVanBatchStatistics
    {
        public string BatchId { get; set; }

        public string Context { get; set; }

        public int SubSetCount { get; set; }

        public long RecordCount { get; set; }
    }
}
