/*
 * Holds one row of the policy change compliance audit table, exposed as compliancepolicychanges on
 * PelvatraSIEM_DataContext and prepared by PrepareCompliancePolicyChangeTable during
 * CheckDatabase. After the eight shared compliance properties it holds the caller's identity, a
 * set of password and lockout settings, and modified_props_tx1024, all as strings.
 */
using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE.
    /// </summary>
    public class CompliancePolicyChangeTable
    {
        public Guid uuid { get; set; }
        public Guid? core_uuid { get; set; }
        public string machine_vc256 { get; set; }
        public DateTime? event_time_utc { get; set; }
        public int? event_id_int { get; set; }
        public int? event_severity_int { get; set; }
        public string source_vc256 { get; set; }
        public string remarks_tx1024 { get; set; }
        public string caller_user_name_vc256 { get; set; }
        public string caller_user_domain_vc256 { get; set; }
        public string caller_logon_id_vc256 { get; set; }
        public string caller_user_sid_vc256 { get; set; }
        public string privileges_vc256 { get; set; }
        /// <summary>
        /// Settings such as min_password_age_vc256 and lockout_threshold_vc256 are stored as text,
        /// so arithmetic or a numeric comparison needs parsing first; in a text ordering "10" sorts
        /// before "9".
        /// </summary>
        public string min_password_age_vc256 { get; set; }
        public string max_password_age_vc256 { get; set; }
        public string force_logoff_vc256 { get; set; }
        public string lockout_threshold_vc256 { get; set; }
        public string lockout_observ_window_vc256 { get; set; }
        public string lockout_duration_vc256 { get; set; }
        public string password_prop_vc256 { get; set; }
        public string min_password_length_vc256 { get; set; }
        public string password_hist_length_vc256 { get; set; }
        public string mach_account_quota_vc256 { get; set; }
        public string mixed_domain_mode_vc256 { get; set; }
        public string domain_behav_version_vc256 { get; set; }
        public string oem_info_vc256 { get; set; }
        public string modified_props_tx1024 { get; set; }
    }
}
