/*
 * Supplies the creation script for raw metric samples, one row per value and snapshot time. Each
 * row is owned by a performance data mother row through MOTHER_UUID, with cascading delete. The
 * script creates the table, the foreign key, and indexes on MOTHER_UUID and SNAP_TIME_UTC.
 */
using AOF_DATA.Models;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PreparePerfDataDaughterRawTable : PrepareSqlTables
    {
        public PreparePerfDataDaughterRawTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_PRD_DAUGHTER_RAW")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(PerfDataDaughterRawTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ID is a bigint identity starting at 1 and rising by 1, so the server assigns it and
            // inserts leave it out. bigint can count past int's limit of 2,147,483,647. The
            // foreign key requires the mother table to exist first.
            return new List<string>(){
@"
CREATE TABLE [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW](
    [ID] [bigint] IDENTITY(1, 1) PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[METRIC] [float] NOT NULL,
	[SNAP_TIME_UTC] [datetime] NOT NULL
)
",
@"
ALTER TABLE [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW] ADD CONSTRAINT [FK_AOF_PERFDATADAUGHTERRAW_PERFDATAMOTHER_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [PELVATRA_FORECASTER_PRD_MOTHER] ([UUID])
ON DELETE CASCADE
",
@"
CREATE INDEX [MOTHER_UUID] ON [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW] ([MOTHER_UUID] ASC)
",
@"
CREATE INDEX [IX_SNAP_TIME] ON [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW] ([SNAP_TIME_UTC] ASC)
"
}.ToArray();
        }
    }
}
