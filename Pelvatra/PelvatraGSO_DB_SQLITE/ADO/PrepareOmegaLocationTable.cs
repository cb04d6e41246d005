/*
 * Supplies the SQLite statements for the locations table: the common record columns, address and
 * coordinate fields, and a unique index on NAME.
 */
using System.Collections.Generic;
using PelvatraGSO_DATA.Models;
using PelvatraGSO_DB_SQLITE.Common;

namespace PelvatraGSO_DB_SQLITE.ADO
{
    /// <summary>
    /// Creates the SQLite table of the locations, one row per location name.
    /// </summary>
    public class PrepareOmegaLocationTable : PrepareSqlTables
    {
        /// <summary>
        /// Must match the table name the SQLite context maps OmegaLocationTable to; the
        /// prefer-engine table's foreign key also names it.
        /// </summary>
        public PrepareOmegaLocationTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_LOCATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaLocationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // LATITUDE, LONGITUDE and VALID_GEO default to 0, so a row inserted without them
            // starts at 0,0 with VALID_GEO false; the index statement needs the table and stays
            // after it.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_LOCATION](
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
	[NAME] [nvarchar](256) NOT NULL,
	[CITY] [nvarchar](256) NULL,
	[REGION] [nvarchar](256) NULL,
	[COUNTRY] [nvarchar](256) NULL,
	[LATITUDE] [float] NOT NULL DEFAULT 0,
	[LONGITUDE] [float] NOT NULL DEFAULT 0,
	[VALID_GEO] [bit] NOT NULL DEFAULT 0
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME_VALNEVO_OMEGA_LOCATION] ON [VALNEVO_OMEGA_LOCATION] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
