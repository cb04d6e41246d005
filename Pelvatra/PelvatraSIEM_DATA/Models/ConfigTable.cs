using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_SIEM_CONFIGURATION: one setting of SIEM-Complete.
    /// </summary>
    public class ConfigTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string key_name { get; set; }
        public string key_value { get; set; }
        public int key_type { get; set; }
    }

    /// <summary>
    /// A row of VALNEVO_SIEM_ARCHIVE_REPOSITORY: where compliance events are archived, kept
    /// retain_days days (0 or less: for ever).
    /// </summary>
    public class ArchiveRepositoryTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string name { get; set; }
        public int retain_days { get; set; }
        public int sharding { get; set; }
        public int sharding_unit { get; set; }
    }
}
