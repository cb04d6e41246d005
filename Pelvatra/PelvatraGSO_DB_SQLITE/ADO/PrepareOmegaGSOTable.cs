/*
 * Supplies the single SQLite statement for the GSO table: the common record columns plus
 * ROWVERSION, with no index beyond the UUID primary key.
 */
using System.Collections.Generic;
using PelvatraGSO_DATA.Models;
using PelvatraGSO_DB_SQLITE.Common;

namespace PelvatraGSO_DB_SQLITE.ADO
{
    /// <summary>
    /// Creates the SQLite table of the global settings object definitions.
    /// </summary>
    public class PrepareOmegaGSOTable : PrepareSqlTables
    {
        /// <summary>
        /// Must match the table name the SQLite context maps OmegaGSOTable to.
        /// </summary>
        public PrepareOmegaGSOTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_GSO")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaGSOTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ROWVERSION is declared timestamp and may be NULL; SQLite does not generate a value
            // for it, so it holds only what is written to it.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_GSO](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL
)
"
            }.ToArray();
        }
    }
}
