/*
 * Holds one extra filter of a log viewer bookmark: a name and value compared under an integer
 * condition, with case and whole-word switches, tied by mother_uuid to its parent.
 */
using System;

namespace AOF_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER.
    /// </summary>
    public class BookmarkLogViewerOtherTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public string value { get; set; }
        public int condition { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_words { get; set; }

        public virtual BookmarkLogViewerTable parent { get; set; }
    }
}
