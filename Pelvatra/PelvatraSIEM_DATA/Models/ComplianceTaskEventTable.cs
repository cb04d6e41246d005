/*
 * Holds one row of the task event compliance audit table, exposed as compliancetaskevents on
 * PelvatraSIEM_DataContext and prepared by PrepareComplianceTaskEventTable during CheckDatabase;
 * after the eight shared compliance properties come twelve string fields for account, task and
 * trigger data.
 */
using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT.
    /// </summary>
    public class ComplianceTaskEventTable
    {
        public Guid uuid { get; set; }
        public Guid? core_uuid { get; set; }
        public string machine_vc256 { get; set; }
        public DateTime? event_time_utc { get; set; }
        public int? event_id_int { get; set; }
        public int? event_severity_int { get; set; }
        public string source_vc256 { get; set; }
        public string remarks_tx1024 { get; set; }
        public string account_name_vc256 { get; set; }
        public string account_domain_vc256 { get; set; }
        public string logon_id_vc256 { get; set; }
        public string task_name_vc256 { get; set; }
        public string task_content_tx1024 { get; set; }
        public string file_name_vc1024 { get; set; }
        public string command_vc1024 { get; set; }
        public string trigger_vc256 { get; set; }
        /// <summary>
        /// date_vc256 and time_vc256 are free strings kept apart from event_time_utc; they are not
        /// DateTime values and need parsing before any time comparison.
        /// </summary>
        public string date_vc256 { get; set; }
        public string time_vc256 { get; set; }
        public string flags_vc256 { get; set; }
        public string target_user_vc256 { get; set; }
    }
}
