/*
 * Holds a named event ID macro whose definition text is kept with optional access levels, a
 * bundled flag, a description and a folder path, under the shared header and lock.
 */
using System;
using PelvatraCommon;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_MACRO_EVENT_ID.
    /// </summary>
    public class MacroEventIDTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public string definition { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folder_path { get; set; }

        /// <summary>
        /// Delegates to RecordHelper.CalculateCheckSum with the whole row, so the checksum comes
        /// from that helper and not from this class.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
