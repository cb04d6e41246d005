/*
 * Supplies the SQLite statements for the table of shared settings: one CREATE TABLE and a unique
 * index on KEY_NAME, so no two rows can share a setting name.
 */
using System.Collections.Generic;
using PelvatraGSO_DATA.Models;
using PelvatraGSO_DB_SQLITE.Common;

namespace PelvatraGSO_DB_SQLITE.ADO
{
    /// <summary>
    /// Creates the SQLite table of the settings shared by all generators, one row per setting name.
    /// </summary>
    public class PrepareCommonConfigTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name must match the one the SQLite context maps CommonConfigTable to; no
        /// schema is passed.
        /// </summary>
        public PrepareCommonConfigTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_COMMON_CONFIGURATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(CommonConfigTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The index statement needs the table, so it stays after it in the list; the unique
            // index makes a second insert under an existing KEY_NAME fail.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_COMMON_CONFIGURATION](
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
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL,
	[KEY_TYPE] [int] NOT NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_KEY_NAME_VALNEVO_OMEGA_COMMON_CONFIGURATION] ON [VALNEVO_OMEGA_COMMON_CONFIGURATION] ([KEY_NAME] ASC)
"
            }.ToArray();
        }
    }
}
