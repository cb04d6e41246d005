/*
 * Holds an entity's main Oracle connection settings, plus a collection of further instance rows of
 * the same shape; unlike those rows it has no mother_uuid, only a parent reference.
 */
using System;
using System.Collections.Generic;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS.
    /// </summary>
    public class EntityOracleTable
    {
        public Guid uuid { get; set; }
        public int? port { get; set; }
        public string service_name { get; set; }
        public string logon { get; set; }
        public string password { get; set; }

        /// <summary>
        /// Starts as an empty list, so code can add to or enumerate a new object without a null
        /// check.
        /// </summary>
        public virtual ICollection<EntityOracleOtherInstanceTable> entityoracleotherinstances { get; set; } = new List<EntityOracleOtherInstanceTable>();
        public virtual EntityTable parent { get; set; }
    }
}
