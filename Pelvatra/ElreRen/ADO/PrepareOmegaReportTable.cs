/*
 * Table builder for VALNEVO_OMEGA_REPORT. It passes the fixed name to PrepareSqlTables, points the
 * schema check at OmegaReportTable, and returns a two-statement script: the table, with creation
 * and last-change audit columns plus an MD5 checksum, and then a unique index on NAME.
 */
using ElreRen.Common;
using PelvatraOmega_DATA.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    /// <summary>
    /// Holds the report definitions, one row per report name.
    /// </summary>
    public class PrepareOmegaReportTable : PrepareSqlTables
    {
        public PrepareOmegaReportTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_REPORT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaReportTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique index makes any insert with an existing NAME fail, so a report name works
            // as a second key beside UUID.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_REPORT](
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
	[ROWVERSION] [timestamp] NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[BUNDLED] [bit] NOT NULL
)
"
                ,
                @"
CREATE UNIQUE INDEX [IX_NAME_VALNEVO_OMEGA_REPORT] ON [VALNEVO_OMEGA_REPORT] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
