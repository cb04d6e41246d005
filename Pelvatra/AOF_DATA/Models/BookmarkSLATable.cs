/*
 * Adds to the columns of BookmarkTable the settings of an SLA bookmark: a machine and tag, how an
 * SLA instance is matched, the SLA method, grouping by node, a minimum interval to ignore, and an
 * optional top-N count with its sort order.
 */
namespace AOF_DATA.Models
{
    /// <summary>
    /// The BookmarkSLA kind of BookmarkTable, told apart by its DISCRIMINATOR.
    /// </summary>
    public class BookmarkSLATable : BookmarkTable
    {
        public string machine { get; set; }
        public string tag { get; set; }
        public bool sla_instance_any { get; set; }
        public string sla_instance { get; set; }
        public int? sla_instance_if_condition { get; set; }
        public bool sla_instance_match_case { get; set; }
        public bool sla_instance_match_whole_word { get; set; }
        public string sla_method { get; set; }
        public bool group_by_node { get; set; }
        public int ignore_interval_less_than { get; set; }
        public int? topN { get; set; }
        public bool ascending { get; set; }
    }
}
