/*
 * Holds a saved log viewer query and its chart. It records which log table and repository are
 * read, which columns are selected, grouped and aggregated, and how the graph is drawn. It also
 * keeps text filters on event fields and a list of further filters.
 */
using System.Collections.Generic;

namespace AOF_DATA.Models
{
    /// <summary>
    /// The BookmarkLogViewer kind of BookmarkTable, told apart by its DISCRIMINATOR.
    /// </summary>
    public class BookmarkLogViewerTable : BookmarkTable
    {
        public string log_table_name { get; set; }
        public int graph_type { get; set; }
        /// <summary>
        /// datetime_format and limit are nullable, so a bookmark can leave them unset, while
        /// graph_type and aggregate_method always hold an integer, zero by default.
        /// </summary>
        public int? datetime_format { get; set; }
        public string value_title { get; set; }
        public bool stacked { get; set; }
        public string select_column_names { get; set; }
        public string group_column_names { get; set; }
        public string aggregate_column_name { get; set; }
        public int aggregate_method { get; set; }
        public int? limit { get; set; }
        public string description_column_name { get; set; }
        public string log_type { get; set; }
        public string severity { get; set; }
        public string machines { get; set; }
        public string tag { get; set; }
        public string event_id { get; set; }
        public string event_source { get; set; }
        /// <summary>
        /// Each text filter on source, user, category and body comes as four fields: the text, an
        /// integer condition, and case and whole-word switches. BookmarkLogViewerOtherTable carries
        /// the same set of fields.
        /// </summary>
        public int event_source_condition { get; set; }
        public bool event_source_match_case { get; set; }
        public bool event_source_match_whole_words { get; set; }
        public string event_user { get; set; }
        public int event_user_condition { get; set; }
        public bool event_user_match_case { get; set; }
        public bool event_user_match_whole_words { get; set; }
        public string event_category { get; set; }
        public int event_category_condition { get; set; }
        public bool event_category_match_case { get; set; }
        public bool event_category_match_whole_words { get; set; }
        public string event_body { get; set; }
        public int event_body_condition { get; set; }
        public bool event_body_match_case { get; set; }
        public bool event_body_match_whole_words { get; set; }
        public string other_filter { get; set; }
        public string repository { get; set; }

        /// <summary>
        /// Starts as an empty list, so filters can be added to a new bookmark before it is saved;
        /// each one links back through mother_uuid.
        /// </summary>
        public virtual ICollection<BookmarkLogViewerOtherTable> bookmarklogviewerothers { get; set; } = new List<BookmarkLogViewerOtherTable>();
    }
}
