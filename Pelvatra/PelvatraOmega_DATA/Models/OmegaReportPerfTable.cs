/*
 * Holds one performance counter choice of a report: object, counter and instance, regex and
 * exclusion flags, and nullable scale, threshold and filter settings.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_REPORT_PERF_OBJECT.
    /// </summary>
    public class OmegaReportPerfTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public string perf_instance { get; set; }
        public bool use_regex { get; set; }
        public bool excluded { get; set; }
        public int? scale { get; set; }
        public int? threshold { get; set; }
        /// <summary>
        /// filter_upper is a nullable bool, so null stays distinct from false.
        /// </summary>
        public bool? filter_upper { get; set; }
        public int? filter_value { get; set; }
    }
}
