/*
 * Supplies the SQLite creation script for the downtime interval table and the model type name used
 * for its schema check. Each row holds a down time, an optional up time and a LONG_DOWN_TIME flag
 * for a parent row in PELVATRA_FORECASTER_PRD_MOTHER.
 */
using System.Collections.Generic;
using System.Linq;
using AOF_DB_SQLITE.Common;
using AOF_DATA.Models;
using RalriTor;
using System.Data.Entity;

namespace AOF_DB_SQLITE.ADO
{
    public class PreparePerfDataSLAIntervalTable : PrepareSqlTables
    {
        #region constructors

        /// <summary>
        /// Passes null for the schema argument, along with the table name that the script creates.
        /// </summary>
        public PreparePerfDataSLAIntervalTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_PRD_SLA_INTERVAL")
        {
        }

        #endregion
        public override string GetSchemaCheckObjectName()
        {
            // The schema check matches on the model class name, not on the SQL table name.
            return typeof(PerfDataSLAIntervalTable).Name;
        }

        #region methods

        /// <summary>
        /// Unlike the other tables here, rows are keyed by an integer ID rather than a
        /// uniqueidentifier UUID. The three statements run in order: the table first, then the two
        /// indexes, both of which need the table to exist.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // The foreign key references PELVATRA_FORECASTER_PRD_MOTHER, so that table must exist
            // first. A NULL UP_TIME_UTC leaves the downtime period open. The DOWN_TIME_UTC index
            // backs time-range queries.
            return (new List<string>()
            {
@"
CREATE TABLE [PELVATRA_FORECASTER_PRD_SLA_INTERVAL](
    [ID] [integer] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DOWN_TIME_UTC] [datetime] NOT NULL,
	[UP_TIME_UTC] [datetime] NULL,
	[LONG_DOWN_TIME] [bit] NOT NULL,

	CONSTRAINT [FK_AOF_PERFDATASLAINTERVAL_PERFDATAMOTHER_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [PELVATRA_FORECASTER_PRD_MOTHER] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_35E8EA0D-2C91-449E-8EAB-6454138C6A28] ON [PELVATRA_FORECASTER_PRD_SLA_INTERVAL] ([MOTHER_UUID] ASC)
",
@"
CREATE INDEX [IX_SNAP_TIME_400C7A3A-F352-436B-BE57-4FD6A33DC1CA] ON [PELVATRA_FORECASTER_PRD_SLA_INTERVAL] ([DOWN_TIME_UTC] ASC)
",
            }).ToArray();
        }

        #endregion
    }
}
