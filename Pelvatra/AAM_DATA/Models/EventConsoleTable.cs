/*
 * Holds one live console event, the root of a tree. Its EventInstanceTable children each carry
 * memos and escalation rows, and its EventKeywordTable children hold keywords. The row keeps the
 * latest alert, record, fire, status change and issue times in UTC next to the source's time zone
 * fields. It also stores entry ids in outside services.
 */
using System;
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_CONSOLE.
    /// </summary>
    public class EventConsoleTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string relator { get; set; }
        public string machine { get; set; }
        public string tz { get; set; }
        /// <summary>
        /// tz, no_dst and tz_utc_diff describe the source's time zone beside the UTC timestamps.
        /// tz_utc_diff is nullable, so an unknown offset stays null rather than 0.
        /// </summary>
        public bool no_dst { get; set; }
        public int? tz_utc_diff { get; set; }
        public string rule_category { get; set; }
        public string category { get; set; }
        public string subcategory { get; set; }
        public string rule { get; set; }
        public string rule_description { get; set; }
        public string port { get; set; }
        public string service { get; set; }
        public bool fire_individual { get; set; }
        public string keyword { get; set; }
        public string app_name { get; set; }
        /// <summary>
        /// Among the latest_ times, only the fire time is nullable. The others are non-nullable
        /// DateTime values, so on a newly constructed row they hold DateTime.MinValue until they
        /// are set.
        /// </summary>
        public DateTime latest_alert_time_utc { get; set; }
        public DateTime latest_record_time_utc { get; set; }
        public DateTime? latest_alert_fire_time_utc { get; set; }
        public DateTime latest_status_change_time_utc { get; set; }
        public DateTime latest_issue_time_utc { get; set; }
        public int priority { get; set; }
        public string custom_priority_text { get; set; }
        public string short_description { get; set; }
        public string long_description { get; set; }
        public int? severity { get; set; }
        public string console_comment { get; set; }
        public int status { get; set; }
        public bool reset_occur_when_answer { get; set; }
        public DateTime? answer_time_utc { get; set; }
        public DateTime? maintenance_until_time_utc { get; set; }
        public string url { get; set; }
        public string runbook { get; set; }
        public string agscheduletimezone { get; set; }
        public string agmonitoringgroup { get; set; }
        public string scheduler { get; set; }
        public string executor { get; set; }
        public string vendor { get; set; }
        public int pending_instance_count { get; set; }
        /// <summary>
        /// These are the remedy_, teams_, servicenow_, opsgenie_ and servicemanager_ ids.
        /// EventInstanceTable carries the same kinds of ids for each instance.
        /// </summary>
        public string remedy_entry_id { get; set; }
        public string teams_message_id { get; set; }
        public string team_id { get; set; }
        public string channel_id { get; set; }
        public string teams_reply_url { get; set; }
        public string servicenow_entry_id { get; set; }
        public string servicenow_incident_number { get; set; }
        public string servicenow_extra { get; set; }
        public string opsgenie_entry_id { get; set; }
        public string opsgenie_entry_alias { get; set; }
        public string opsgenie_extra { get; set; }
        public string servicemanager_entry_id { get; set; }

        /// <summary>
        /// Both collections start empty so a new event can take children before it is saved.
        /// Because they are virtual, Entity Framework can load them lazily when proxies are
        /// enabled.
        /// </summary>
        public virtual ICollection<EventKeywordTable> eventkeywords { get; set; } = new List<EventKeywordTable>();
        public virtual ICollection<EventInstanceTable> eventinstances { get; set; } = new List<EventInstanceTable>();
    }
}
