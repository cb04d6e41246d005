/*
 * Holds one occurrence of a console event: its scheduler, engine, priority, texts, correlation and
 * root cause, an optional attachment, and the ids of entries raised for it in outside services. It
 * sits under an EventConsoleTable through parent. It owns five child collections: EAP memos, alert
 * memos, and the escalation environment, users and alerts.
 */
using System;
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_CONSOLE_INSTANCE.
    /// </summary>
    public class EventInstanceTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string scheduler { get; set; }
        public string engine { get; set; }
        public int priority { get; set; }
        public string custom_priority_text { get; set; }
        public DateTime alert_time_utc { get; set; }
        public DateTime record_time_utc { get; set; }
        public string short_description { get; set; }
        public string long_description { get; set; }
        public int? severity { get; set; }
        public string console_comment { get; set; }
        public string correlation { get; set; }
        public string datastore { get; set; }
        public string root_cause { get; set; }
        public string default_email { get; set; }
        public string default_sms { get; set; }
        public DateTime? alert_fire_time_utc { get; set; }
        public bool handled { get; set; }
        public string attachment_file_name { get; set; }
        /// <summary>
        /// attachment_file_content is a string, so the attachment is stored as text inside the row
        /// itself rather than as a path.
        /// </summary>
        public string attachment_file_content { get; set; }
        public string request_server { get; set; }
        public string request_account { get; set; }
        public string remedy_entry_id { get; set; }
        public string teams_message_id { get; set; }
        public string team_id { get; set; }
        public string channel_id { get; set; }
        public string teams_reply_url { get; set; }
        public string servicenow_entry_id { get; set; }
        public string servicenow_incident_number { get; set; }
        /// <summary>
        /// Besides the entry id and incident number, an instance keeps
        /// servicenow_assignment_group_id and servicenow_caller_id, which EventConsoleTable lacks.
        /// </summary>
        public string servicenow_assignment_group_id { get; set; }
        public string servicenow_caller_id { get; set; }
        public string opsgenie_entry_id { get; set; }
        public string opsgenie_entry_alias { get; set; }
        public string servicemanager_entry_id { get; set; }

        public virtual EventConsoleTable parent { get; set; }
        /// <summary>
        /// The child collections start empty so a new instance can take memos and escalation rows
        /// before it is saved. Each child's parent property points back to this instance.
        /// </summary>
        public virtual ICollection<EventEAPMemoTable> eventeapmemos { get; set; } = new List<EventEAPMemoTable>();
        public virtual ICollection<EventAlertMemoTable> eventalertmemos { get; set; } = new List<EventAlertMemoTable>();
        public virtual ICollection<EscalationEnvironmentTable> escalationenvironments { get; set; } = new List<EscalationEnvironmentTable>();
        public virtual ICollection<EscalationUserTable> escalationusers { get; set; } = new List<EscalationUserTable>();
        public virtual ICollection<EscalationAlertTable> escalationalerts { get; set; } = new List<EscalationAlertTable>();
    }
}
