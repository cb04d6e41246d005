/*
 * Holds one event reported for a machine, naming its relator, rule and vendor, and owns the
 * keyword rows attached to it.
 */
using System;
using System.Collections.Generic;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_DAUGHTER_EVENT.
    /// </summary>
    public class OmegaDaughterEventTable
    {
        public Guid uuid { get; set; }
        public string machine { get; set; }
        public string relator { get; set; }
        public string rule { get; set; }
        public string vendor { get; set; }
        public DateTime event_time_utc { get; set; }
        public bool fire_individual { get; set; }

        /// <summary>
        /// Starts as an empty list, so keywords can be added to a new event without a null check.
        /// </summary>
        public virtual ICollection<OmegaDaughterEventKeywordTable> omegadaughtereventkeywords { get; set; } = new List<OmegaDaughterEventKeywordTable>();
    }
}
