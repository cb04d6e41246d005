/*
 * Holds one alert definition as a single wide row. Shared columns (name, type, access, folder,
 * description) come first, then one group of columns for each alert kind, so a row fills only its
 * own kind's group and leaves the rest null. The subclasses in AlertKinds and AlertEmailTable map
 * onto this same table. calculateCheckSum derives a checksum from a row through RecordHelper.
 */
using System;
using PelvatraCommon;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_ALERT.
    /// </summary>
    public class AlertTable
    {
        public Guid uuid { get; set; }
        /// <summary>
        /// The header and lock are created with the object, so a newly constructed row never
        /// carries a null header or lock before its first save.
        /// </summary>
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        /// <summary>
        /// alert_type and alert_subtype are plain strings kept beside the class-based
        /// discriminator; nothing here ties their values to the subclass.
        /// </summary>
        public string alert_type { get; set; }
        public string alert_subtype { get; set; }
        /// <summary>
        /// Because the access values are nullable, a row can leave group and other permissions
        /// unset instead of storing 0.
        /// </summary>
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        /// <summary>
        /// Unlike the kind-specific flags below, bundled is a plain bool, so every row stores true
        /// or false and a new row starts as false.
        /// </summary>
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folder_path { get; set; }
        /// <summary>
        /// These are the servicenow_ columns: caller, assignment group, text fields, and a JSON
        /// parameter string that is stored as given and not parsed here.
        /// </summary>
        public string caller_id { get; set; }
        public string assignment_group_id { get; set; }
        public string servicenow_summary { get; set; }
        public string servicenow_message { get; set; }
        public string servicenow_comment { get; set; }
        public string servicenow_parameter_json { get; set; }
        /// <summary>
        /// The fields from priority through opsgenie_parameter_json form the opsgenie_ group.
        /// recipients, actions and tags are single strings, so any list is held as one value.
        /// </summary>
        public string priority { get; set; }
        public string opsgenie_message { get; set; }
        public string opsgenie_desctext { get; set; }
        public string note { get; set; }
        public string teams { get; set; }
        public string recipients { get; set; }
        public string actions { get; set; }
        public string tags { get; set; }
        public string opsgenie_parameter_json { get; set; }
        public string servicemanager_parameter_json { get; set; }
        public string command_line { get; set; }
        public int? repeat { get; set; }
        public string wavefile { get; set; }
        public string command { get; set; }
        public string arguments { get; set; }
        public int? command_timeout { get; set; }
        public bool? no_log { get; set; }
        /// <summary>
        /// These are the teams_ columns: team and channel ids, a Power Automate URL, and integer
        /// codes for message type and importance.
        /// </summary>
        public string teams_id { get; set; }
        public string teams_channel_id { get; set; }
        public string teams_power_automate_url { get; set; }
        public int? teams_message_type { get; set; }
        public int? teams_importance { get; set; }
        public string teams_message { get; set; }
        /// <summary>
        /// These are the email columns used by AlertEmailTable. Each past value is paired with a
        /// past_unit code, one pair for correlation and one for the report range.
        /// </summary>
        public string email_to { get; set; }
        public string email_cc { get; set; }
        public string sender_name { get; set; }
        public string reply_to { get; set; }
        public int? importance { get; set; }
        public string subject { get; set; }
        public string email_message { get; set; }
        public string attach { get; set; }
        public bool? email_replace_escalation_recipients { get; set; }
        public bool? email_use_plain_text { get; set; }
        public bool? email_include_correlation { get; set; }
        public int? email_correlation_past { get; set; }
        public int? email_correlation_past_unit { get; set; }
        public int? email_correlation_layout { get; set; }
        public string email_run_report { get; set; }
        public string email_report_nodes { get; set; }
        public int? email_report_past { get; set; }
        public int? email_report_past_unit { get; set; }
        public bool? email_report_until_past_end { get; set; }
        /// <summary>
        /// These are the event log and log file columns. save_raw and escape_newline are nullable,
        /// so they stay null on rows of other kinds.
        /// </summary>
        public int? event_id { get; set; }
        public int? severity { get; set; }
        public string detail { get; set; }
        public string source { get; set; }
        public string log { get; set; }
        public string log_file_path { get; set; }
        public bool? save_raw { get; set; }
        public bool? escape_newline { get; set; }
        public string customformat { get; set; }
        public string account { get; set; }
        public string server { get; set; }
        public string network_message { get; set; }
        public int? message_timeout { get; set; }
        public string psscript { get; set; }
        public int? ps_script_timeout { get; set; }
        public bool? use_ps_remoting { get; set; }
        public string ps_pre_script { get; set; }
        public string reboot_message { get; set; }
        public bool? forced_reboot { get; set; }
        public bool? reboot_after_shutdown { get; set; }
        public int? reboot_timeout { get; set; }
        public int? operation { get; set; }
        public string service_name { get; set; }
        public string display_name { get; set; }
        /// <summary>
        /// These are the SMS columns. sms_replace_escalation_recipients matches
        /// email_replace_escalation_recipients, but for SMS.
        /// </summary>
        public string phone_number { get; set; }
        public string sms_subject { get; set; }
        public string sms_message { get; set; }
        public bool? sms_replace_escalation_recipients { get; set; }
        public bool? is_whatapp { get; set; }
        /// <summary>
        /// These are the SNMP trap columns: version, community, and a user with authentication and
        /// encryption settings, all stored as given.
        /// </summary>
        public string trap_message { get; set; }
        public string snmp_manager_ip { get; set; }
        public int? snmp_version { get; set; }
        public string custom_enterprise_oid { get; set; }
        public int? enterprise_specific { get; set; }
        public string community { get; set; }
        public string snmp_user { get; set; }
        public string auth_password { get; set; }
        public string encrypt_password { get; set; }
        public int? auth_protocol { get; set; }
        public int? encrypt_algorithm { get; set; }
        /// <summary>
        /// The SQL columns hold their own server, database and logon, separate from the connection
        /// to the Alert Mechanism database itself.
        /// </summary>
        public string sql_query { get; set; }
        public bool? use_as_stored_procedure { get; set; }
        public string sql_server { get; set; }
        public string sql_database { get; set; }
        public string sql_logon { get; set; }
        public string sql_password { get; set; }
        public bool? trustservercertificate { get; set; }
        public bool? encrypt { get; set; }
        public string user_access_token { get; set; }
        public string user_access_secret { get; set; }
        public string consumer_key { get; set; }
        public string consumer_secret { get; set; }
        public string tw_text { get; set; }
        /// <summary>
        /// shell_script and script_timeout, together with Category, serve Unix actions; vbscript
        /// and wmi_script_timeout serve WMI actions.
        /// </summary>
        public string shell_script { get; set; }
        public int? script_timeout { get; set; }
        public int? Category { get; set; }
        public string vbscript { get; set; }
        public int? wmi_script_timeout { get; set; }

        /// <summary>
        /// Passes the whole row to RecordHelper.CalculateCheckSum. Rows of every subclass use this
        /// same call, so that helper decides which members count toward the checksum.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
