/*
 * Holds one summary row of repeated audit failures on a machine: the event's id, source, category
 * and message, a compare string, the total count, and the first and last times seen.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE.
    /// </summary>
    public class OmegaExcessiveAuditFailureTable
    {
        public Guid uuid { get; set; }
        public string machine { get; set; }
        public int event_id { get; set; }
        public DateTime event_date_utc { get; set; }
        public string event_source { get; set; }
        public string event_category { get; set; }
        public string message { get; set; }
        public string compare { get; set; }
        public int total { get; set; }
        public DateTime first_event_time_utc { get; set; }
        public DateTime last_event_time_utc { get; set; }
    }
}
