/*
 * Holds one row of the file system compliance audit table. Entity Framework reads and writes it
 * through the compliancefilesystems set of PelvatraSIEM_DataContext, and CheckDatabase in
 * PelvatraSIEM_COPIA creates or checks the table through PrepareComplianceFileSystemTable. The
 * first eight properties repeat in every compliance row class, and from object_server_vc256 on
 * each property is a string.
 */
using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM.
    /// </summary>
    public class ComplianceFileSystemTable
    {
        /// <summary>
        /// uuid is the only non-nullable property, so each row carries one; the other value-type
        /// columns are nullable and may be left empty.
        /// </summary>
        public Guid uuid { get; set; }
        public Guid? core_uuid { get; set; }
        public string machine_vc256 { get; set; }
        public DateTime? event_time_utc { get; set; }
        public int? event_id_int { get; set; }
        public int? event_severity_int { get; set; }
        public string source_vc256 { get; set; }
        public string remarks_tx1024 { get; set; }
        public string object_server_vc256 { get; set; }
        public string operation_type_vc256 { get; set; }
        public string object_type_vc256 { get; set; }
        public string object_name_vc256 { get; set; }
        public string handle_id_vc256 { get; set; }
        public string operation_id_vc256 { get; set; }
        public string primary_user_name_vc256 { get; set; }
        public string primary_domain_vc256 { get; set; }
        public string primary_login_id_vc256 { get; set; }
        public string client_user_name_vc256 { get; set; }
        public string client_domain_vc256 { get; set; }
        public string client_login_id_vc256 { get; set; }
        public string restricted_sid_count_vc256 { get; set; }
        public string accesses_tx1024 { get; set; }
        public string process_id_vc256 { get; set; }
        public string process_name_vc256 { get; set; }
        public string privileges_vc256 { get; set; }
        public string transaction_id_vc256 { get; set; }
        public string client_mc_name_vc256 { get; set; }
        public string client_host_name_vc256 { get; set; }
        public string access_mask_vc256 { get; set; }
    }
}
