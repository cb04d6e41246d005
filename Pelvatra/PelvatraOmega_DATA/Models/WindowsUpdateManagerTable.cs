/*
 * Entity for one update entry that carries a record_header and a RowVersion byte array beside the
 * update fields it shares with PendingUpdateTable.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_WUS.
    /// </summary>
    public class WindowsUpdateManagerTable
    {
        public Guid uuid { get; set; }
        /// <summary>
        /// Starts as a new record_header, so a freshly built row never has a null header.
        /// </summary>
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string title { get; set; }
        public string severity { get; set; }
        public string type { get; set; }
        public DateTime? last_deploy_change_time_utc { get; set; }
        public bool optional { get; set; }
        /// <summary>
        /// Nullable, as is title_is_regex, so a row can leave either unset as distinct from false.
        /// </summary>
        public bool? ok_to_update { get; set; }
        public bool? title_is_regex { get; set; }
    }
}
