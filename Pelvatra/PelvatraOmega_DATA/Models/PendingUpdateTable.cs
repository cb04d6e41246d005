/*
 * Entity for one row of pending updates per machine: the machine and the UTC time it was queried,
 * plus the title, severity, type, deploy-change time and optional flag that
 * WindowsUpdateManagerTable also holds.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_PENDING_UPDATE.
    /// </summary>
    public class PendingUpdateTable
    {
        public Guid uuid { get; set; }
        public string machine { get; set; }
        public DateTime? query_time_utc { get; set; }
        public string title { get; set; }
        public string severity { get; set; }
        public string type { get; set; }
        public DateTime? last_deploy_change_time_utc { get; set; }
        public bool optional { get; set; }
    }
}
