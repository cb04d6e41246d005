/*
 * Supplies the SQLite creation script for the per-interval aggregate table and the model type name
 * used for its schema check. It builds on the shared PrepareSqlTables base, which gets the table
 * name through the constructor. Each row here belongs to a parent row of the aggregate table
 * through MOTHER_UUID.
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
    /// <summary>
    /// Holds per-interval aggregates for rows of PELVATRA_FORECASTER_PRD_AGGR_DATA, so that table has
    /// to be created before this one.
    /// </summary>
    public class PreparePerfAggrDataIntervalTable : PrepareSqlTables
    {
        #region constructors

        /// <summary>
        /// Passes null for the schema argument, along with the same table name that the creation
        /// script uses.
        /// </summary>
        public PreparePerfAggrDataIntervalTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL")
        {
        }
        #endregion
        public override string GetSchemaCheckObjectName()
        {
            // The schema check uses the model class name, not the SQL table name, so renaming
            // PerfAggrDataIntervalTable changes this value.
            return typeof(PerfAggrDataIntervalTable).Name;
        }

        #region methods

        protected override string[] GetCreationScript()
        {
            // Returns two statements in order: the table first, then the MOTHER_UUID index, which
            // needs the table to exist. Deleting a parent aggregate row also deletes its interval
            // rows when SQLite foreign key enforcement is on.
            return (new List<string>()
            {
                @"
CREATE TABLE [PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INTERVAL] [int] NOT NULL,
	[INTERVAL_UNIT] [int] NOT NULL,
	[TOTAL] [int] NOT NULL,
	[AVERVAL] [float] NOT NULL,
	[MAXVAL] [float] NOT NULL,
	[MINVAL] [float] NOT NULL,
	[LASTVAL] [float] NOT NULL,
	[FIRST_DATA_POINT_UTC] [datetime] NOT NULL,
	[UPDATE_UTC] [datetime] NOT NULL,

	CONSTRAINT [FK_AOF_PERFAGGRDATAINTERVAL_PERFAGGRDATA_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [PELVATRA_FORECASTER_PRD_AGGR_DATA] ([UUID])
	ON DELETE CASCADE
)
"
                ,

                @"
CREATE INDEX [MOTHER_UUID_15DC8B59-91FD-4DBC-BFC4-0EEB57F4FF16] ON [PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL] ([MOTHER_UUID] ASC)
",
            }).ToArray();
        }

        #endregion
    }
}
