/*
 * Holds an entity's main SQL Server connection settings and the further instances under it; it
 * adds sql_impersonation, which the per-instance rows lack.
 */
using System;
using System.Collections.Generic;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS.
    /// </summary>
    public class EntitySQLTable
    {
        public Guid uuid { get; set; }
        public string instance { get; set; }
        public int? port { get; set; }
        public string database { get; set; }
        public string logon { get; set; }
        public string password { get; set; }
        public string sql_impersonation { get; set; }
        public bool trust_server_certificate { get; set; }
        public bool encrypt { get; set; }

        /// <summary>
        /// Empty on a fresh object; its items carry a parent property typed as EntitySQLTable.
        /// </summary>
        public virtual ICollection<EntitySQLOtherInstanceTable> entitysqlotherinstances { get; set; } = new List<EntitySQLOtherInstanceTable>();
        public virtual EntityTable parent { get; set; }
    }
}
