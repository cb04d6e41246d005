/*
 * One aggregate of a counter over an interval given as a number and unit: count, average, maximum,
 * minimum and last value, with the UTC times of its first data point and last update. mother_uuid
 * and parent tie it to its PerfAggrDataTable row.
 */
using System;

namespace AOF_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL.
    /// </summary>
    public class PerfAggrDataIntervalTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public int interval { get; set; }
        public int interval_unit { get; set; }
        public int total { get; set; }
        public double averval { get; set; }
        public double maxval { get; set; }
        public double minval { get; set; }
        public double lastval { get; set; }
        public DateTime first_data_point_utc { get; set; }
        public DateTime update_utc { get; set; }

        public virtual PerfAggrDataTable parent { get; set; }
    }
}
