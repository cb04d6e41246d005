/*
 * A layout setting stored as a text key and a text value, with a record header created non-null.
 */
using System;

namespace AOF_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_FORECASTER_PERFVIEW_LAYOUT.
    /// </summary>
    public class PerfViewLayoutTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string key_name { get; set; }
        public string key_value { get; set; }
    }
}
