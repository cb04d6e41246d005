/*
 * Plain entity for one holiday row of VALNEVO_HOLIDAY, keyed by uuid; header and lock start as new
 * instances so they are not null on a new row, and calculateCheckSum passes the whole row to
 * RecordHelper.
 */
using System;
using PelvatraCommon;

namespace CAL_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_HOLIDAY.
    /// </summary>
    public class HolidayTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public int holiday_option { get; set; }
        public int month { get; set; }
        public int day { get; set; }
        /// <summary>
        /// Only year, group_access and other_access may be null; month, day and the weekday fields
        /// are 0 on a new row until set.
        /// </summary>
        public int? year { get; set; }
        public int month_weekday { get; set; }
        public int month_weekday_number { get; set; }
        public int month_of_weekday { get; set; }
        public string ps_script { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folder_path { get; set; }

        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
