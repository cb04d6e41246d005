/*
 * One widget of a dashboard bookmark, held as a single wide row: its size and optional grid cell,
 * a query with up to ten parameter triples and its connection settings, performance-counter and
 * SLA selections, range and series options, clock, map and ad hoc table settings. Each feature
 * group is a flat set of columns in this one row rather than a child table. The mother_uuid key
 * and the parent navigation tie the widget to its dashboard.
 */
using System;

namespace AOF_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET.
    /// </summary>
    public class BookmarkWidgetTable
    {
        public Guid uuid { get; set; }
        /// <summary>
        /// Key of the owning dashboard row; it goes with the parent navigation at the end of the
        /// class, and when both are set they describe the same link.
        /// </summary>
        public Guid mother_uuid { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        /// <summary>
        /// col and row are nullable, so a widget can be stored without a fixed grid cell, while
        /// width and height always hold a value.
        /// </summary>
        public int? col { get; set; }
        public int? row { get; set; }
        public int rank { get; set; }
        public int type { get; set; }
        public string background { get; set; }
        /// <summary>
        /// use_sql is an int, not a bool, so it can hold more than two settings; this class gives
        /// its values no meaning.
        /// </summary>
        public int use_sql { get; set; }
        public string sql { get; set; }
        public bool is_sp { get; set; }
        /// <summary>
        /// Ten fixed parameter slots, each a name, value and type, all as strings; the value keeps
        /// its text form and its type travels beside it. An eleventh parameter would need a new
        /// column triple.
        /// </summary>
        public string sql_par_name_1 { get; set; }
        public string sql_par_value_1 { get; set; }
        public string sql_par_type_1 { get; set; }
        public string sql_par_name_2 { get; set; }
        public string sql_par_value_2 { get; set; }
        public string sql_par_type_2 { get; set; }
        public string sql_par_name_3 { get; set; }
        public string sql_par_value_3 { get; set; }
        public string sql_par_type_3 { get; set; }
        public string sql_par_name_4 { get; set; }
        public string sql_par_value_4 { get; set; }
        public string sql_par_type_4 { get; set; }
        public string sql_par_name_5 { get; set; }
        public string sql_par_value_5 { get; set; }
        public string sql_par_type_5 { get; set; }
        public string sql_par_name_6 { get; set; }
        public string sql_par_value_6 { get; set; }
        public string sql_par_type_6 { get; set; }
        public string sql_par_name_7 { get; set; }
        public string sql_par_value_7 { get; set; }
        public string sql_par_type_7 { get; set; }
        public string sql_par_name_8 { get; set; }
        public string sql_par_value_8 { get; set; }
        public string sql_par_type_8 { get; set; }
        public string sql_par_name_9 { get; set; }
        public string sql_par_value_9 { get; set; }
        public string sql_par_type_9 { get; set; }
        public string sql_par_name_10 { get; set; }
        public string sql_par_value_10 { get; set; }
        public string sql_par_type_10 { get; set; }
        public string credential { get; set; }
        public bool use_trusted_connection { get; set; }
        public int value_type { get; set; }
        public int db_location { get; set; }
        public string datastore { get; set; }
        public string tag { get; set; }
        public string machine { get; set; }
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public string perf_instance { get; set; }
        public bool perf_instance_use_regex { get; set; }
        public bool perf_instance_exclude { get; set; }
        /// <summary>
        /// Nullable: null leaves the scale unset. data_range_max and data_range_min below are
        /// nullable in the same way, next to the auto_range flag.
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
        public bool include_up_down_time { get; set; }
        /// <summary>
        /// These SLA columns have the same names and types as those of BookmarkSLATable, so values
        /// can be copied between the two one to one.
        /// </summary>
        public bool sla_instance_any { get; set; }
        public string sla_instance { get; set; }
        public int? sla_instance_if_condition { get; set; }
        public bool sla_instance_match_case { get; set; }
        public bool sla_instance_match_whole_word { get; set; }
        public string sla_method { get; set; }
        public bool group_by_node { get; set; }
        public int ignore_interval_less_than { get; set; }
        public int series_name { get; set; }
        public string title { get; set; }
        public string subtitle { get; set; }
        public string split { get; set; }
        public string value_title { get; set; }
        public int? value_label_align { get; set; }
        /// <summary>
        /// topN is nullable, so the count can be left unset, while ascending always holds a value.
        /// </summary>
        public int? topN { get; set; }
        public bool ascending { get; set; }
        public bool interpolateNulls { get; set; }
        /// <summary>
        /// The time zone is stored as free text, with the bNoDST flag kept as a separate column.
        /// </summary>
        public string TZ { get; set; }
        public bool bNoDST { get; set; }
        public bool digital_clock { get; set; }
        public string digital_color { get; set; }
        public string font_size { get; set; }
        public string digital_format { get; set; }
        public bool listview { get; set; }
        public string superconsole { get; set; }
        public string map { get; set; }
        public string legend { get; set; }
        public bool use_markers { get; set; }
        public bool stacked { get; set; }
        public string region { get; set; }
        public bool province_resolution { get; set; }
        /// <summary>
        /// All ad hoc columns are strings, adhoc_table_id included, which is text here rather than
        /// a Guid.
        /// </summary>
        public string adhoc_table_id { get; set; }
        public string adhoc_display_columns { get; set; }
        public string adhoc_filter { get; set; }
        public string adhoc_sort { get; set; }
        public int? last_x { get; set; }

        /// <summary>
        /// Navigation to the owning BookmarkDashboardTable row; mother_uuid is the scalar key that
        /// sits beside it.
        /// </summary>
        public virtual BookmarkDashboardTable parent { get; set; }
    }
}
