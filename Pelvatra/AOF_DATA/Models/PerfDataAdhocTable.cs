/*
 * One cell of an ad hoc table: table_uuid and row_uuid place it, an int rank goes with it, and its
 * column name, value and hint are text, with a UTC write time.
 */
using System;

namespace AOF_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_FORECASTER_ADHOC_DATA.
    /// </summary>
    public class PerfDataAdhocTable
    {
        public Guid uuid { get; set; }
        public Guid table_uuid { get; set; }
        public Guid row_uuid { get; set; }
        public DateTime write_time_utc { get; set; }
        public int rank { get; set; }
        public string column_name { get; set; }
        public string column_value { get; set; }
        public string column_hint { get; set; }
    }
}
