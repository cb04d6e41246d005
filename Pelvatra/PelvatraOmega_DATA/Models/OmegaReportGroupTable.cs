/*
 * Holds one report group definition: access numbers, folder, cover page settings, table of
 * contents, header and footer, logo placement, output file name, timeout and an easy_automator
 * string, and owns its ranked items.
 */
using System;
using System.Collections.Generic;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_REPORT_GROUP.
    /// </summary>
    public class OmegaReportGroupTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folder_path { get; set; }
        public bool use_cover_page { get; set; }
        public string cover_rdl { get; set; }
        /// <summary>
        /// cover_content_type is a plain int, so it reads 0 when unset, while the cover strings
        /// stay null.
        /// </summary>
        public int cover_content_type { get; set; }
        public string cover_title_1 { get; set; }
        public string cover_title_2 { get; set; }
        public string cover_title_3 { get; set; }
        public bool cover_landscape { get; set; }
        public string cover_header { get; set; }
        public string cover_footer { get; set; }
        public bool use_table_content { get; set; }
        public string header { get; set; }
        public string footer { get; set; }
        public string logo_name { get; set; }
        public int? logo_position { get; set; }
        public bool logo_keep_ratio { get; set; }
        /// <summary>
        /// Logo width and height are nullable, so each can be left unset apart from the other.
        /// </summary>
        public int? logo_width_per { get; set; }
        public int? logo_height_per { get; set; }
        public string custom_file_name { get; set; }
        public int? timeout { get; set; }
        public string easy_automator { get; set; }

        /// <summary>
        /// Starts empty, so items can be added to a new group without a null check.
        /// </summary>
        public virtual ICollection<OmegaReportGroupItemTable> omegareportgroupitems { get; set; } = new List<OmegaReportGroupItemTable>();
    }
}
