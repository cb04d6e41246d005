/*
 * Holds one row of the Kerberos authentication compliance audit table, exposed as
 * compliancekerberosauths on PelvatraSIEM_DataContext and prepared by
 * PrepareComplianceKerberosAuthTable during CheckDatabase. Past the eight leading properties that
 * all compliance rows share, every field is a string, even ones with numeric-looking names such as
 * client_port_vc256 and result_code_vc256.
 */
using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH.
    /// </summary>
    public class ComplianceKerberosAuthTable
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
        public string realm_name_vc256 { get; set; }
        public string user_id_vc256 { get; set; }
        public string service_name_vc256 { get; set; }
        public string service_id_vc256 { get; set; }
        public string client_hostname_vc256 { get; set; }
        public string client_address_vc256 { get; set; }
        /// <summary>
        /// client_port_vc256 is text, so ordering by it is textual: "443" sorts after "1024"
        /// because '4' comes after '1'.
        /// </summary>
        public string client_port_vc256 { get; set; }
        public string ticket_options_vc256 { get; set; }
        public string result_code_vc256 { get; set; }
        public string result_code_text_vc256 { get; set; }
        public string encryption_type_vc256 { get; set; }
        public string pre_auth_type_vc256 { get; set; }
        public string cert_issuer_vc256 { get; set; }
        public string cert_sn_vc256 { get; set; }
        public string cert_thumbprint_vc256 { get; set; }
    }
}
