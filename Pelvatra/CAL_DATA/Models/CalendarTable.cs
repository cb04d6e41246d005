/*
 * Plain entity for one calendar definition row, keyed by uuid, with one property per column; the
 * SQLite context maps it onto VALNEVO_CALENDAR and matches each column by property name, ignoring
 * case. Each of the seven weekday flags and twelve month flags is a separate bool with its own
 * column, not a packed value. calculateCheckSum passes the whole row to RecordHelper.
 */
using System;
using PelvatraCommon;

namespace CAL_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CALENDAR.
    /// </summary>
    public class CalendarTable
    {
        public Guid uuid { get; set; }
        /// <summary>
        /// Header and lock both start as new instances, so a row made with new CalendarTable()
        /// never holds null here before it is filled and saved.
        /// </summary>
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public int base_option { get; set; }
        public int month { get; set; }
        public int day { get; set; }
        /// <summary>
        /// year and start_date_time are nullable, unlike month, day and the other ints, which are 0
        /// on a new row until set.
        /// </summary>
        public int? year { get; set; }
        public int day_interval { get; set; }
        public DateTime? start_date_time { get; set; }
        public bool sunday { get; set; }
        public bool monday { get; set; }
        public bool tuesday { get; set; }
        public bool wednesday { get; set; }
        public bool thursday { get; set; }
        public bool friday { get; set; }
        public bool saturday { get; set; }
        public int monthly_option { get; set; }
        public int month_date { get; set; }
        public int month_weekday { get; set; }
        public int month_weekday_number { get; set; }
        public bool january { get; set; }
        public bool february { get; set; }
        public bool march { get; set; }
        public bool april { get; set; }
        public bool may { get; set; }
        public bool june { get; set; }
        public bool july { get; set; }
        public bool august { get; set; }
        public bool september { get; set; }
        public bool october { get; set; }
        public bool november { get; set; }
        public bool december { get; set; }
        public string ps_script { get; set; }
        public string other_calendars { get; set; }
        public string exclude_calendars { get; set; }
        public bool exclude { get; set; }
        public int holiday_option { get; set; }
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
