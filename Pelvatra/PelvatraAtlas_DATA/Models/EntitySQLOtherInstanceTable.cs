/*
 * Holds one extra SQL Server connection for an EntitySQLTable: instance, port, database, logon and
 * password, plus two connection flags.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE.
    /// </summary>
    public class EntitySQLOtherInstanceTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string instance { get; set; }
        public int? port { get; set; }
        public string database { get; set; }
        public string logon { get; set; }
        public string password { get; set; }
        /// <summary>
        /// Plain bools, so both are false on a new object; there is no unset state.
        /// </summary>
        public bool trust_server_certificate { get; set; }
        public bool encrypt { get; set; }

        public virtual EntitySQLTable parent { get; set; }
    }
}
