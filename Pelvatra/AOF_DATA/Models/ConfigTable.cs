/*
 * A configuration row: a text key, its text value and an optional int key_type, with a record
 * header created non-null.
 */
using System;

namespace AOF_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_FORECASTER_CONFIGURATION.
    /// </summary>
    public class ConfigTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string key_name { get; set; }
        public string key_value { get; set; }
        public int? key_type { get; set; }
    }
}
