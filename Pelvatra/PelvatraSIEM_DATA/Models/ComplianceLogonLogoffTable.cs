/*
 * Holds one row of the logon and logoff compliance audit table, exposed as compliancelogonlogoffs
 * on PelvatraSIEM_DataContext and prepared by PrepareComplianceLogonLogoffTable during
 * CheckDatabase. Beyond the eight shared compliance properties it carries mostly strings, with two
 * typed columns at the end.
 */
using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF.
    /// </summary>
    public class ComplianceLogonLogoffTable
    {
        public Guid uuid { get; set; }
        public Guid? core_uuid { get; set; }
        public string machine_vc256 { get; set; }
        public DateTime? event_time_utc { get; set; }
        public int? event_id_int { get; set; }
        public int? event_severity_int { get; set; }
        public string source_vc256 { get; set; }
        public string remarks_tx1024 { get; set; }
        public string username_vc256 { get; set; }
        public string client_mc_name_vc256 { get; set; }
        public string client_host_name_vc256 { get; set; }
        public string user_sid_vc256 { get; set; }
        public string logon_id_vc256 { get; set; }
        public string domain_vc256 { get; set; }
        public string logon_type_vc256 { get; set; }
        public string logon_process_vc256 { get; set; }
        public string authentication_package_vc256 { get; set; }
        public string caller_user_name_vc256 { get; set; }
        public string caller_user_domain_vc256 { get; set; }
        public string caller_logon_id_vc256 { get; set; }
        public string caller_user_sid_vc256 { get; set; }
        public string source_port_vc256 { get; set; }
        public string error_code_vc256 { get; set; }
        public string error_code_text_vc256 { get; set; }
        /// <summary>
        /// logon_status_int and logoff_event_time_utc are both nullable, so a row can be saved with
        /// event_time_utc set and these two left empty; nothing in this class ties the two
        /// together.
        /// </summary>
        public int? logon_status_int { get; set; }
        public DateTime? logoff_event_time_utc { get; set; }
    }
}
