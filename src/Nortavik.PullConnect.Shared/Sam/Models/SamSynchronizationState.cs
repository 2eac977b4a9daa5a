using System;
using Nortavik.PullConnect.Shared.Models;

namespace Nortavik.PullConnect.Shared.Sam.Models
{
    /// <summary>
    /// Adds the addresses query basis to the shared state. Both timestamps default to
    /// DateTimeOffset.MinValue when unset.
    /// </summary>
    public class SamSynchronizationState : SynchronizationState
    {
        /// <summary>
        /// The timestamp (UTC) of the last successful synchronization start.
        /// </summary>
        public override DateTimeOffset LastSuccessfulStart { get; set; }

        /// <summary>
        /// The basis for the SAM adresses query 'gepubliceerdWoningtypes' that fetches only changed units.
        /// </summary>
        public DateTimeOffset AddressesLastChangedDate { get; set; }
    }
}
