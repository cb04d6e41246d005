/*
 * Supplies the creation script for the performance data mother table. Each row describes a
 * machine, port, object, counter and instance, with its datastore, vendor, snapshot time range,
 * and summary values: total, average, maximum, minimum and last.
 */
using AOF_DATA.Models;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PreparePerfDataMotherTable : PrepareSqlTables
    {
        public PreparePerfDataMotherTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_PRD_MOTHER")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(PerfDataMotherTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // IX_NAME here indexes MACHINE and, unlike the IX_NAME indexes on the other tables, is
            // not unique, so many rows may share a machine. MACHINE, OBJECT and COUNTER are
            // required.
            return new List<string>(){
@"
CREATE TABLE [PELVATRA_FORECASTER_PRD_MOTHER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[PORT] [nvarchar](256) NULL,
	[OBJECT] [nvarchar](256) NOT NULL,
	[COUNTER] [nvarchar](256) NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[DATASTORE] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[START_SNAP_TIME_UTC] [datetime] NULL,
	[END_SNAP_TIME_UTC] [datetime] NULL,
	[TOTAL] [int] NULL,
	[AVERVAL] [float] NULL,
	[MAXVAL] [float] NULL,
	[MINVAL] [float] NULL,
	[LASTVAL] [float] NULL
)
",
@"
CREATE INDEX [IX_NAME] ON [PELVATRA_FORECASTER_PRD_MOTHER] ([MACHINE] ASC)
"
}.ToArray();
        }
    }
}
