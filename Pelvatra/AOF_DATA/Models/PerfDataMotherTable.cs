/*
 * The header of one measured series, named by machine, port, object, counter, instance, datastore
 * and vendor, with optional summary values and an optional snapshot time range. Its raw samples
 * and its SLA down/up intervals form two child collections, each starting empty so rows can be
 * added at once.
 */
using System;
using System.Collections.Generic;

namespace AOF_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_FORECASTER_PRD_MOTHER.
    /// </summary>
    public class PerfDataMotherTable
    {
        public Guid uuid { get; set; }
        public string machine { get; set; }
        public string port { get; set; }
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public string perf_instance { get; set; }
        public string datastore { get; set; }
        public string vendor { get; set; }
        public DateTime? start_snap_time_utc { get; set; }
        public DateTime? end_snap_time_utc { get; set; }
        /// <summary>
        /// All summary values are nullable, so a series with no samples yet can be stored with them
        /// unset.
        /// </summary>
        public int? total { get; set; }
        public double? averval { get; set; }
        public double? maxval { get; set; }
        public double? minval { get; set; }
        public double? lastval { get; set; }

        public virtual ICollection<PerfDataDaughterRawTable> perfdatadaughterraws { get; set; } = new List<PerfDataDaughterRawTable>();
        public virtual ICollection<PerfDataSLAIntervalTable> perfdataslaintervals { get; set; } = new List<PerfDataSLAIntervalTable>();
    }
}
