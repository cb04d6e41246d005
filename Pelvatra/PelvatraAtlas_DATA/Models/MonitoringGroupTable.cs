/*
 * Maps one monitoring group: its key, the shared record_header and record_lock, RowVersion, access
 * values, and filter columns on node name, type, location, tag, application, role, tier and more.
 * calculateCheckSum passes the whole object to RecordHelper.
 */
using System;
using PelvatraCommon;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_MONITORING_GROUP.
    /// </summary>
    public class MonitoringGroupTable
    {
        /// <summary>
        /// Unlike EntityTable.uuid, this has no initialiser, so the caller must assign the key.
        /// </summary>
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string sql_query { get; set; }
        /// <summary>
        /// The include and exclude node lists are single strings, and this class parses neither of
        /// them.
        /// </summary>
        public string include_nodes_string { get; set; }
        public string exclude_nodes_string { get; set; }
        public bool dynamic { get; set; }
        /// <summary>
        /// node_name_type is a plain int defaulting to 0, while node_name_if_condition is nullable;
        /// the two match flags below default to false.
        /// </summary>
        public int node_name_type { get; set; }
        public string node_name { get; set; }
        public int? node_name_if_condition { get; set; }
        public bool node_name_match_case { get; set; }
        public bool node_name_match_whole_word { get; set; }
        public string toolset { get; set; }
        public string node_type { get; set; }
        public string location { get; set; }
        public string contact { get; set; }
        public string tag { get; set; }
        public string application { get; set; }
        public string role { get; set; }
        public int? tier { get; set; }
        public int? monitor_level { get; set; }
        public bool exclude_ignored { get; set; }
        public bool critical_only { get; set; }
        public int? installed { get; set; }
        public int? hosting { get; set; }
        public string folder_path { get; set; }

        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
