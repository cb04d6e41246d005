/*
 * One raw sample: a double value taken at a UTC time under a long id. mother_uuid and parent tie
 * it to its PerfDataMotherTable row.
 */
using System;

namespace AOF_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_FORECASTER_PRD_DAUGHTER_RAW.
    /// </summary>
    public class PerfDataDaughterRawTable
    {
        public long id { get; set; }
        public Guid mother_uuid { get; set; }
        public double metric { get; set; }
        public DateTime snap_time_utc { get; set; }

        public virtual PerfDataMotherTable parent { get; set; }
    }
}
