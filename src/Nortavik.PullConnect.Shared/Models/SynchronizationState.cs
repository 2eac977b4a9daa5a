using System;

namespace Nortavik.PullConnect.Shared.Models
{
    /// <summary>
    /// Base for the per-source states. LastSuccessfulStart is virtual so SamSynchronizationState
    /// can override it.
    /// </summary>
    public class SynchronizationState
    {
        /// <summary>
        /// The OData customerId for which the synchronization was performed.
        /// </summary>
        public string OrganizationId { get; set; }

        /// <summary>
        /// The SPC clientId for which the synchronization was performed.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// The timestamp (UTC) of the last successful synchronization start.
        /// </summary>
        public virtual DateTimeOffset LastSuccessfulStart { get; set; }
    }
}
