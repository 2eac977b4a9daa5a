using System;

namespace Nortavik.PullConnect.Shared.Sam.Models
{
    /// <summary>
    /// The counts are ints that default to 0, so an unset count reads as none extracted.
    /// LastStatusChange defaults to DateTimeOffset.MinValue.
    /// </summary>
    public class SamExportExtractionInfo
    {
        public DateTimeOffset LastStatusChange { get; set; }

        /// <summary>
        /// The number of extracted unit JSON parts.
        /// </summary>
        public int UnitPartCount { get; set; }

        /// <summary>
        /// The number of rental units.
        /// </summary>
        public int UnitCount { get; set; }

        /// <summary>
        /// The number of rental unit addresses per unit id.
        /// </summary>
        public int UnitAdressesCount { get; set; }

        /// <summary>
        /// The number of policy labels.
        /// </summary>
        public int PolicyLabelCount { get; set; }

        /// <summary>
        /// The number of complexes.
        /// </summary>
        public int ComplexCount { get; set; }

        /// <summary>
        /// The number of keyed messages.
        /// </summary>
        public int MessageCount { get; set; }
    }
}
