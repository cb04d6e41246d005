/*
 * Supplies the SQLite creation script for the aggregate table and the model type name used for its
 * schema check. Each row holds one summary per machine, object, counter and instance: the total,
 * average, max, min and last values, plus sharding settings and timestamps. The interval table's
 * cascading foreign key points at this table's UUID.
 */
using System.Collections.Generic;
using System.Linq;
using AOF_DATA;
using AOF_DB_SQLITE.Common;
using AOF_DATA.Models;
using RalriTor;
using System.Data.Entity;

namespace AOF_DB_SQLITE.ADO

{
    public class PreparePerfAggrDataTable : PrepareSqlTables
    {
        #region constructors

        /// <summary>
        /// Passes null for the schema argument, along with the same table name that the script
        /// below creates.
        /// </summary>
        public PreparePerfAggrDataTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_PRD_AGGR_DATA")
        {
        }
        #endregion
        public override string GetSchemaCheckObjectName()
        {
            // Returns the model class name, which the schema check matches on.
            return typeof(PerfAggrDataTable).Name;
        }

        #region methods

        protected override string[] GetCreationScript()
        {
            // MOTHER_UUID here has no foreign key constraint, unlike in the interval table. The
            // unique index allows one row per machine, object, counter and instance. SQLite treats
            // NULLs as distinct in unique indexes, though, so two rows with the same machine,
            // object and counter and a NULL INSTANCE are both accepted. ASSIGN_TO gets its own
            // non-unique index.
            return (new List<string>()
            {
                @"
CREATE TABLE [PELVATRA_FORECASTER_PRD_AGGR_DATA](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[OBJECT] [nvarchar](256) NOT NULL,
	[COUNTER] [nvarchar](256) NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[ASSIGN_TO] [nvarchar](256) NULL,
	[DATASTORE] [nvarchar](256) NULL,
	[SHARDING] [int] NOT NULL,
	[SHARDING_UNIT] [int] NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TOTAL] [int] NOT NULL,
	[AVERVAL] [float] NOT NULL,
	[MAXVAL] [float] NOT NULL,
	[MINVAL] [float] NOT NULL,
	[LASTVAL] [float] NOT NULL,
	[LAST_DATA_POINT_UTC] [datetime] NOT NULL,
	[FIRST_SAVED_DATA_POINT_UTC] [datetime] NOT NULL,
	[LAST_SAVED_DATA_POINT_UTC] [datetime] NOT NULL,
	[LAST_UPDATE_UTC] [datetime] NOT NULL
)
"
                ,

                @"
CREATE UNIQUE INDEX [IX_MACHINE_1B10318E-E833-4FB0-B326-D0979E5EAFBF] ON [PELVATRA_FORECASTER_PRD_AGGR_DATA] ([MACHINE] ASC, [OBJECT] ASC, [COUNTER] ASC, [INSTANCE] ASC)
",
                @"
CREATE INDEX [IX_ASSIGN_TO_6DEE83E3-3723-49F3-B3A4-1C74B2015E93] ON [PELVATRA_FORECASTER_PRD_AGGR_DATA] ([ASSIGN_TO] ASC)
",
            }).ToArray();
        }

        #endregion
    }
}
