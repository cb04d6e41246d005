/*
 * Holds one scheduled automation definition: access numbers, where it lives and who it is assigned
 * to, when and how often it runs, and how its report is mailed or written to a UNC path.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_EASY_AUTOMATOR.
    /// </summary>
    public class OmegaEasyAutomatorTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string folder_path { get; set; }
        public string assign_to { get; set; }
        public string execute_time { get; set; }
        /// <summary>
        /// repeat_every is nullable while repeat_every_unit is not, so a row can carry a unit with
        /// no interval set.
        /// </summary>
        public int? repeat_every { get; set; }
        public int repeat_every_unit { get; set; }
        public string repeat_until { get; set; }
        public string calendar { get; set; }
        public int email_type { get; set; }
        public int importance { get; set; }
        /// <summary>
        /// Recipient fields are single strings; this class does not split or check them.
        /// </summary>
        public string email_report_to { get; set; }
        public string email_report_cc { get; set; }
        public string email_report_bcc { get; set; }
        public string subject { get; set; }
        public string message { get; set; }
        public bool include_runtime_messages { get; set; }
        public bool send_as_attachment { get; set; }
        public string unc_path { get; set; }
        public int export_format { get; set; }
        public bool send_single_message { get; set; }
        public bool append_timestamp { get; set; }
        public bool use_plain_text { get; set; }
        /// <summary>
        /// disabled defaults to false, so a new row is enabled unless set.
        /// </summary>
        public bool disabled { get; set; }
    }
}
