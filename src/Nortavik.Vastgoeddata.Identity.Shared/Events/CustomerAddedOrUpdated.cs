using Nortavik.Messaging;

namespace Nortavik.Vastgoeddata.Identity.Shared.Events
{
    /// <summary>
    /// Event message carrying only the customer id and a correlation id for tracing the flow.
    /// </summary>
    public class CustomerAddedOrUpdated : IEventMessage
    {
        public string CorrelationId { get; set; }
        public string CustomerId { get; set; }
    }
}
