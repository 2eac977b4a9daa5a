/*
 * Failure event naming the customer and batch whose JalvaVan SQL view processing failed.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.JalvaVan.Events
{
    public class JalvaVanSqlViewProcessFailed : FailedEventMessageBase
    {
        public string CustomerId { get; set; }
        public string BatchId { get; set; }
    }
}
