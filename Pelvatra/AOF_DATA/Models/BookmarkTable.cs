/*
 * A saved console bookmark row: record header and lock parts, both created non-null so a new row
 * can be filled without null checks, access settings, a datastore and group, a date window (a
 * use_date_range flag, a past count with its unit and optional start and end times), and display
 * settings. RowVersion is kept out of the mapping. calculateCheckSum passes the whole object to
 * the shared record helper.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using PelvatraCommon;

namespace AOF_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_FORECASTER_CONSOLE_BOOKMARK.
    /// </summary>
    public class BookmarkTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        public string name { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public bool use_as_default { get; set; }
        public string group { get; set; }
        public string datastore { get; set; }
        public bool use_date_range { get; set; }
        public int past { get; set; }
        public int past_unit { get; set; }
        public DateTime? start_datetime { get; set; }
        public DateTime? end_datetime { get; set; }
        public bool use_utc { get; set; }
        public string display_datetime_format { get; set; }
        public int series_name { get; set; }
        public string title { get; set; }
        public string subtitle { get; set; }
        public string color_scheme { get; set; }
        public int? refresh_interval { get; set; }

        /// <summary>
        /// The bookmark table keeps no row version.
        /// </summary>
        [NotMapped]
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Passes this whole object to RecordHelper.CalculateCheckSum. Which properties go into the
        /// sum is decided in that helper, so adding a property here may change the checksum of
        /// existing rows.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
