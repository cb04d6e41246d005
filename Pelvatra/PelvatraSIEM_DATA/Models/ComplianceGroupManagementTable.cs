/*
 * Holds one row of the group management compliance audit table, read and written through the
 * compliancegroupmanagements set of PelvatraSIEM_DataContext once CheckDatabase has prepared it
 * with PrepareComplianceGroupManagementTable. The eight leading properties, uuid through
 * remarks_tx1024, match those of every other compliance row class, and from group_mgmt_type_vc256
 * on each property is a string.
 */
using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT.
    /// </summary>
    public class ComplianceGroupManagementTable
    {
        public Guid uuid { get; set; }
        public Guid? core_uuid { get; set; }
        public string machine_vc256 { get; set; }
        public DateTime? event_time_utc { get; set; }
        public int? event_id_int { get; set; }
        public int? event_severity_int { get; set; }
        public string source_vc256 { get; set; }
        public string remarks_tx1024 { get; set; }
        public string group_mgmt_type_vc256 { get; set; }
        public string group_type_vc256 { get; set; }
        public string group_scope_vc256 { get; set; }
        public string privileges_vc256 { get; set; }
        public string account_name_vc256 { get; set; }
        public string account_domain_vc256 { get; set; }
        public string account_sid_vc256 { get; set; }
        public string caller_user_name_vc256 { get; set; }
        public string caller_user_domain_vc256 { get; set; }
        public string caller_logon_id_vc256 { get; set; }
        public string caller_user_sid_vc256 { get; set; }
        public string sam_account_name_vc256 { get; set; }
        public string sid_history_vc256 { get; set; }
        public string logon_hours_vc256 { get; set; }
        /// <summary>
        /// member_name_vc256 and member_sid_vc256 are plain strings, so a query that filters on
        /// them compares text exactly as it was stored.
        /// </summary>
        public string member_name_vc256 { get; set; }
        public string member_sid_vc256 { get; set; }
        public string attributes_text_tx1024 { get; set; }
        public string attributes_new_value_tx1024 { get; set; }
        public string attributes_old_value_tx1024 { get; set; }
    }
}
