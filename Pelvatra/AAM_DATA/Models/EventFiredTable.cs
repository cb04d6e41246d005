/*
 * Records one firing of an event as its own row. event_uuid and instance_uuid are bare Guids with
 * no navigation properties. They sit next to copies of the rule, machine and keyword fields, the
 * UTC times, and nullable counts of alerts that succeeded and failed.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_EVENT_FIRED.
    /// </summary>
    public class EventFiredTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public Guid event_uuid { get; set; }
        public Guid instance_uuid { get; set; }
        public string relator { get; set; }
        public string rule_category { get; set; }
        public string category { get; set; }
        public string subcategory { get; set; }
        public string rule { get; set; }
        public string machine { get; set; }
        public string keywords { get; set; }
        public bool sla { get; set; }
        public DateTime alert_time_utc { get; set; }
        public DateTime record_time_utc { get; set; }
        public DateTime? alert_fire_time_utc { get; set; }
        public int? alert_ok_count { get; set; }
        public int? alert_failed_count { get; set; }
        public string vendor { get; set; }
    }
}
