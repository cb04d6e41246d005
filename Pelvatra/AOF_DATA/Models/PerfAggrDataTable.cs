/*
 * The running aggregate of one performance counter, named by machine, object, counter and
 * instance, with assign_to, datastore and sharding: count, average, maximum, minimum and last
 * value, plus the UTC times of the last point, the saved range and the last update. Its
 * per-interval aggregates form a child collection that starts empty.
 */
using System;
using System.Collections.Generic;

namespace AOF_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_FORECASTER_PRD_AGGR_DATA.
    /// </summary>
    public class PerfAggrDataTable
    {
        public Guid uuid { get; set; }
        public string machine { get; set; }
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public string perf_instance { get; set; }
        public string assign_to { get; set; }
        public string datastore { get; set; }
        public int sharding { get; set; }
        public int sharding_unit { get; set; }
        /// <summary>
        /// Besides its own uuid the row carries a second Guid, mother_uuid, which has no navigation
        /// property in this class.
        /// </summary>
        public Guid mother_uuid { get; set; }
        public int total { get; set; }
        public double averval { get; set; }
        public double maxval { get; set; }
        public double minval { get; set; }
        public double lastval { get; set; }
        public DateTime last_data_point_utc { get; set; }
        public DateTime first_saved_data_point_utc { get; set; }
        public DateTime last_saved_data_point_utc { get; set; }
        public DateTime last_update_utc { get; set; }

        public virtual ICollection<PerfAggrDataIntervalTable> perfaggrdataintervals { get; set; } = new List<PerfAggrDataIntervalTable>();
    }
}
