/*
 * Holds a named macro program with optional group and other access levels, a bundled flag, a
 * description and a folder path, together with its item rows.
 */
using System;
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_MACRO_PROGRAM.
    /// </summary>
    public class MacroProgramTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folder_path { get; set; }

        /// <summary>
        /// Starts as an empty list, so items can be added to a new program before it is saved; each
        /// item points back here through its mother_uuid and parent.
        /// </summary>
        public virtual ICollection<MacroProgramItemTable> macroprogramitems { get; set; } = new List<MacroProgramItemTable>();
    }
}
