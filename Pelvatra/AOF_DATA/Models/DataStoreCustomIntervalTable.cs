/*
 * One custom interval of a datastore: a number with its unit and a keep_sharding count.
 * mother_uuid and parent tie it to its DataStoreTable row.
 */
using System;

namespace AOF_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL.
    /// </summary>
    public class DataStoreCustomIntervalTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public int interval { get; set; }
        public int interval_unit { get; set; }
        public int keep_sharding { get; set; }

        public virtual DataStoreTable parent { get; set; }
    }
}
