/*
 * Holds one row of the host session compliance audit table, exposed as compliancehostsessions on
 * PelvatraSIEM_DataContext and prepared by PrepareComplianceHostSessionTable during CheckDatabase.
 * It has the eight leading compliance properties of the other audit rows and adds six string
 * fields, user_name_vc256 through client_address_vc256.
 */
using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION.
    /// </summary>
    public class ComplianceHostSessionTable
    {
        public Guid uuid { get; set; }
        public Guid? core_uuid { get; set; }
        public string machine_vc256 { get; set; }
        public DateTime? event_time_utc { get; set; }
        public int? event_id_int { get; set; }
        public int? event_severity_int { get; set; }
        public string source_vc256 { get; set; }
        public string remarks_tx1024 { get; set; }
        public string user_name_vc256 { get; set; }
        public string domain_vc256 { get; set; }
        public string logon_id_vc256 { get; set; }
        public string session_name_vc256 { get; set; }
        public string client_name_vc256 { get; set; }
        public string client_address_vc256 { get; set; }
    }
}
