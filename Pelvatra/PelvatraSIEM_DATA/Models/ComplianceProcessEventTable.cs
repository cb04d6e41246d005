/*
 * Holds one row of the process event compliance audit table, exposed as complianceprocessevents on
 * PelvatraSIEM_DataContext and prepared by PrepareComplianceProcessEventTable during
 * CheckDatabase, with the eight shared compliance properties followed by eight string fields.
 */
using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT.
    /// </summary>
    public class ComplianceProcessEventTable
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
        public string process_id_vc256 { get; set; }
        public string creator_process_id_vc256 { get; set; }
        /// <summary>
        /// image_file_name_vc1024 is the only field here with the vc1024 suffix; every other field
        /// after remarks_tx1024 ends in vc256.
        /// </summary>
        public string image_file_name_vc1024 { get; set; }
        public string token_elevation_type_vc256 { get; set; }
        public string exit_status_vc256 { get; set; }
    }
}
