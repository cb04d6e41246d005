/*
 * Holds one column of a report: name, rank, visibility, HTML stripping, header text, width,
 * display format and a threshold.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_REPORT_COLUMN.
    /// </summary>
    public class OmegaReportColumnTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public int rank { get; set; }
        public bool hide { get; set; }
        public bool remove_html_tag { get; set; }
        public string column_header_text { get; set; }
        public double? width { get; set; }
        public string column_display_format { get; set; }
        /// <summary>
        /// Nullable, unlike threshold_value, which reads 0 when unset.
        /// </summary>
        public bool? threshold_less_than { get; set; }
        public double threshold_value { get; set; }
    }
}
