/*
 * Holds one row of the system event compliance audit table, exposed as compliancesystemevents on
 * PelvatraSIEM_DataContext and prepared by PrepareComplianceSystemEventTable; it adds only
 * system_event_type_vc256 to the eight shared compliance properties.
 */
using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT.
    /// </summary>
    public class ComplianceSystemEventTable
    {
        public Guid uuid { get; set; }
        public Guid? core_uuid { get; set; }
        public string machine_vc256 { get; set; }
        public DateTime? event_time_utc { get; set; }
        public int? event_id_int { get; set; }
        public int? event_severity_int { get; set; }
        public string source_vc256 { get; set; }
        public string remarks_tx1024 { get; set; }
        public string system_event_type_vc256 { get; set; }
    }
}
