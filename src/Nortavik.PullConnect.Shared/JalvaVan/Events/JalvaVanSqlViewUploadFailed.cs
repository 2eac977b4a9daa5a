/*
 * Failure event naming the customer and batch whose JalvaVan SQL view upload failed.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.JalvaVan.Events
{
    public class JalvaVanSqlViewUploadFailed : FailedEventMessageBase
    {
        public string CustomerId { get; set; }
        public string BatchId { get; set; }
    }
}
