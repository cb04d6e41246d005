/*
 * Describes a saved performance counter chart. It keeps the machine or tag, the object, counter
 * and instance selection, and the resolution with its unit. It also records which of average, max
 * and min are shown, the value range, the top-N order, and the extrapolate and regression
 * settings.
 */
namespace AOF_DATA.Models
{
    /// <summary>
    /// The BookmarkPerfGraph kind of BookmarkTable, told apart by its DISCRIMINATOR.
    /// </summary>
    public class BookmarkPerfGraphTable : BookmarkTable
    {
        public string machine { get; set; }
        public string tag { get; set; }
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public string perf_instance { get; set; }
        public bool perf_instance_use_regex { get; set; }
        public bool perf_instance_exclude { get; set; }
        /// <summary>
        /// scale, data_range_max, data_range_min and topN are nullable and may be left unset; the
        /// other numbers and flags always hold a value, zero or false by default.
        /// </summary>
        public int? scale { get; set; }
        public int resolution { get; set; }
        public int resolution_unit { get; set; }
        public bool combine_shardings { get; set; }
        public bool use_average { get; set; }
        public bool use_max { get; set; }
        public bool use_min { get; set; }
        public bool auto_range { get; set; }
        public int? data_range_max { get; set; }
        public int? data_range_min { get; set; }
        public string value_title { get; set; }
        public int? topN { get; set; }
        public bool ascending { get; set; }
        public bool interpolateNulls { get; set; }
        public int extrapolate { get; set; }
        public int regression { get; set; }
    }
}
