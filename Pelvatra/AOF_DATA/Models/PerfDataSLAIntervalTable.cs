/*
 * One down/up span of a series: a required UTC down time, an up time that may be null, and a
 * long_down_time flag. mother_uuid and parent tie it to its PerfDataMotherTable row.
 */
using System;

namespace AOF_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_FORECASTER_PRD_SLA_INTERVAL.
    /// </summary>
    public class PerfDataSLAIntervalTable
    {
        public long id { get; set; }
        public Guid mother_uuid { get; set; }
        public DateTime down_time_utc { get; set; }
        public DateTime? up_time_utc { get; set; }
        public bool long_down_time { get; set; }

        public virtual PerfDataMotherTable parent { get; set; }
    }
}
