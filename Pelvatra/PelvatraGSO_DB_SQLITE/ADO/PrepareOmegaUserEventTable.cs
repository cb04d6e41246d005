/*
 * Supplies the SQLite statements for the user events table, with a non-unique index on
 * EVENT_TIME_UTC so lookups and ordering by time can use it.
 */
using System.Collections.Generic;
using PelvatraGSO_DATA.Models;
using PelvatraGSO_DB_SQLITE.Common;

namespace PelvatraGSO_DB_SQLITE.ADO
{
    /// <summary>
    /// Creates the SQLite table of the user events.
    /// </summary>
    public class PrepareOmegaUserEventTable : PrepareSqlTables
    {
        /// <summary>
        /// Must match the table name the SQLite context maps OmegaUserEventTable to.
        /// </summary>
        public PrepareOmegaUserEventTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_USER_EVENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaUserEventTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Unlike the record tables, rows have no create or modify columns and no MD5_CHECKSUM;
            // SEVERITY and EVENT_TIME_UTC are the only NOT NULL fields besides UUID.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_USER_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[PRODUCT] [nvarchar](256) NULL,
	[USER] [nvarchar](256) NULL,
	[WORKSTATION] [nvarchar](256) NULL,
	[SEVERITY] [int] NOT NULL,
	[SOURCE] [nvarchar](256) NULL,
	[ENTITY] [nvarchar](256) NULL,
	[EVENT_TIME_UTC] [datetime] NOT NULL,
	[MESSAGE] [ntext] NULL
)
",
                @"
CREATE INDEX [IX_EVENT_TIME_UTC_VALNEVO_OMEGA_USER_EVENT] ON [VALNEVO_OMEGA_USER_EVENT] ([EVENT_TIME_UTC] ASC)
"
            }.ToArray();
        }
    }
}
