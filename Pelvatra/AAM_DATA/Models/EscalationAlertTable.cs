/*
 * Holds one scheduled escalation alert under an event instance. It stores the alert name with two
 * parameters, the next fire time in UTC, an optional time window with its calendar, and an
 * optional repeat interval in minutes.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_CONSOLE_ESCALATION_ALERT.
    /// </summary>
    public class EscalationAlertTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public DateTime next_fire_time_utc { get; set; }
        public string alertname { get; set; }
        public string parameter_1 { get; set; }
        public string parameter_2 { get; set; }
        public bool? within_time_range { get; set; }
        public DateTime? start_time { get; set; }
        public DateTime? end_time { get; set; }
        public bool use_utc { get; set; }
        public bool fire_later { get; set; }
        public string calendar { get; set; }
        public int? repeatminutes { get; set; }

        public virtual EventInstanceTable parent { get; set; }
    }
}
