/*
 * A datastore definition row: record header and lock parts, access settings, a folder path, SQL
 * Server connection settings with encryption flags, sharding with its unit, retention counts and
 * the UTC time of last use. Its custom intervals form a child collection.
 */
using System;
using System.Collections.Generic;

namespace AOF_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_FORECASTER_DATASTORE.
    /// </summary>
    public class DataStoreTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        public string name { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folderPath { get; set; }
        public string sql_server { get; set; }
        public string sql_database { get; set; }
        public string sql_logon_user { get; set; }
        public string sql_logon_password { get; set; }
        public bool TrustServerCertificate { get; set; }
        public bool Encrypt { get; set; }
        public string sql_schema { get; set; }
        public int sharding { get; set; }
        public int sharding_unit { get; set; }
        public int save_raw_data { get; set; }
        public int keep_raw_sharding { get; set; }
        public int keep_sla_interval { get; set; }
        public DateTime? last_used_utc { get; set; }

        /// <summary>
        /// Starts as an empty list, so intervals can be added to a new store without a null check.
        /// </summary>
        public virtual ICollection<DataStoreCustomIntervalTable> datastorecustomintervals { get; set; } = new List<DataStoreCustomIntervalTable>();
    }
}
