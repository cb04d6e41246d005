/*
 * Holds one row of the NPS operation compliance audit table, exposed as compliancenpsoperations on
 * PelvatraSIEM_DataContext and prepared by PrepareComplianceNPSOperationTable during
 * CheckDatabase. It is the widest of the compliance row classes: after the eight shared properties
 * come thirty-two string fields for caller, account, station, NAS, policy, authentication and
 * result data.
 */
using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION.
    /// </summary>
    public class ComplianceNPSOperationTable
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
        public string caller_user_sid_vc256 { get; set; }
        public string caller_canonical_name_vc256 { get; set; }
        public string account_name_vc256 { get; set; }
        public string account_domain_vc256 { get; set; }
        public string account_sid_vc256 { get; set; }
        public string canonical_name_vc256 { get; set; }
        public string os_version_vc256 { get; set; }
        public string called_station_vc256 { get; set; }
        public string calling_station_vc256 { get; set; }
        /// <summary>
        /// nas_ipv4_address_vc256 and nas_ipv6_address_vc256 are separate nullable strings, so a
        /// row may fill either, both or neither; this class neither parses nor checks the
        /// addresses.
        /// </summary>
        public string nas_ipv4_address_vc256 { get; set; }
        public string nas_ipv6_address_vc256 { get; set; }
        public string nas_identifier_vc256 { get; set; }
        public string nas_port_type_vc256 { get; set; }
        public string nas_port_vc256 { get; set; }
        public string client_mc_name_vc256 { get; set; }
        public string client_host_name_vc256 { get; set; }
        public string request_policy_name_vc256 { get; set; }
        public string network_policy_name_vc256 { get; set; }
        public string authentication_provider_vc256 { get; set; }
        public string authentication_server_vc256 { get; set; }
        public string authentication_type_vc256 { get; set; }
        public string eap_type_vc256 { get; set; }
        public string account_session_id_vc256 { get; set; }
        public string result_vc256 { get; set; }
        public string session_identifier_vc256 { get; set; }
        public string reason_code_vc256 { get; set; }
        /// <summary>
        /// reason_tx1024 and help_url_tx1024 carry a different suffix from the _vc256 columns
        /// around them; the class itself puts no length limit on any of these strings.
        /// </summary>
        public string reason_tx1024 { get; set; }
        public string extended_result_vc256 { get; set; }
        public string help_url_tx1024 { get; set; }
        public string system_health_vld_result_vc256 { get; set; }
        public string quarantine_grace_time_vc256 { get; set; }
    }
}
