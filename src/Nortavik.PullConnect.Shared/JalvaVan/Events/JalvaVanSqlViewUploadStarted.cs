/*
 * Event naming the customer and batch whose JalvaVan SQL view upload started.
 */
using Nortavik.Messaging;

namespace Nortavik.PullConnect.Shared.JalvaVan.Events
{
    public class JalvaVanSqlViewUploadStarted : EventMessage
    {
        public string CustomerId { get; set; }
        public string BatchId { get; set; }
    }
}
