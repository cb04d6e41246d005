/*
 * Holds one extra connection set for an Oracle configuration row: port, service_name, logon and
 * password, linked back to its EntityOracleTable through parent.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE.
    /// </summary>
    public class EntityOracleOtherInstanceTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        /// <summary>
        /// Nullable, so null means no port was given, which is distinct from 0.
        /// </summary>
        public int? port { get; set; }
        public string service_name { get; set; }
        public string logon { get; set; }
        public string password { get; set; }

        public virtual EntityOracleTable parent { get; set; }
    }
}
