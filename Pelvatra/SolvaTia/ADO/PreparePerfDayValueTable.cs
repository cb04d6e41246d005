/*
 * Supplies the creation scripts for a table of per-day performance summaries, each row tied to a
 * parent row in VALNEVO_SIEM_PERF_VALUE_MOTHER, and the model type name used for the structure
 * check. The inherited TestSqlTable method reports progress, creates the table when needed and
 * then checks its columns.
 */
using System.Data.SqlClient;
using RalriTor;
using log4net;

using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;
using System.Collections.Generic;

namespace SolvaTia.ADO
{
    #region Prepare Perf Day Value Table

    /// <summary>
    /// A class returning the scripts to create PERF_DAY_VALUE table
    /// </summary>
    public class PreparePerfDayValueTable : PrepareSqlTables
    {
        /// <summary>
        /// Depends on VALNEVO_SIEM_PERF_VALUE_MOTHER through the foreign key, so that table has to
        /// be created first or this script fails.
        /// </summary>
        public PreparePerfDayValueTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_PERF_DAY_VALUE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the bare class name, here "PerfDayValueTable", with no
            // namespace.
            return typeof(PerfDayValueTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The order matters because the index statement names the table, so the CREATE TABLE
            // must run first. ON DELETE CASCADE removes a mother row's day rows along with it, and
            // the MOTHER_UUID index serves lookups by parent.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_SIEM_PERF_DAY_VALUE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DATE_UTC] [datetime] NOT NULL,
	[TOTAL] [int] NOT NULL,
	[AVERVAL] [float] NOT NULL,
	[MAXVAL] [float] NOT NULL,
	[MINVAL] [float] NOT NULL,
	[LASTVAL] [float] NOT NULL,
	[WORKHOURS_TOTAL] [int] NOT NULL,
	[WORKHOURS_AVERVAL] [float] NOT NULL,
	[WORKHOURS_MAXVAL] [float] NOT NULL,
	[WORKHOURS_MINVAL] [float] NOT NULL,
	[WORKHOURS_LASTVAL] [float] NOT NULL,
	[OFFHOURS_TOTAL] [int] NOT NULL,
	[OFFHOURS_AVERVAL] [float] NOT NULL,
	[OFFHOURS_MAXVAL] [float] NOT NULL,
	[OFFHOURS_MINVAL] [float] NOT NULL,
	[OFFHOURS_LASTVAL] [float] NOT NULL,
	[LAST_DATA_POINT_UTC] [datetime] NOT NULL,

	CONSTRAINT [FK_ARGENTSIEM_PERFDAYVALUE_PERFVALUE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_SIEM_PERF_VALUE_MOTHER] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_21986080-0D29-4A1D-9DBE-7070BE372A9A] ON [VALNEVO_SIEM_PERF_DAY_VALUE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
    #endregion
}
