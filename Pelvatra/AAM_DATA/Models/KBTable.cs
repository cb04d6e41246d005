/*
 * Holds a knowledge base entry: a content text filed under application, machine, machine type,
 * rule and vendor, with its author.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_KB.
    /// </summary>
    public class KBTable
    {
        public Guid uuid { get; set; }
        /// <summary>
        /// record_header and record_lock start as new instances, so a freshly built entry never has
        /// null header or lock objects.
        /// </summary>
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        public byte[] RowVersion { get; set; }
        public string application { get; set; }
        public string machine { get; set; }
        public string machine_type { get; set; }
        public string rule { get; set; }
        public string vendor { get; set; }
        public string content { get; set; }
        public string author { get; set; }
    }
}
