/*
 * Supplies the SQLite creation script for the ad hoc data table and the model type name used for
 * its schema check.
 */
using System.Collections.Generic;
using System.Linq;
using AOF_DB_SQLITE.Common;
using AOF_DATA.Models;
using RalriTor;

namespace AOF_DB_SQLITE.ADO
{
    public class PreparePerfDataAdhocTable : PrepareSqlTables
    {
        #region constructors

        public PreparePerfDataAdhocTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_ADHOC_DATA")
        {
        }

        #endregion
        public override string GetSchemaCheckObjectName()
        {
            return typeof(PerfDataAdhocTable).Name;
        }

        #region methods

        protected override string[] GetCreationScript()
        {
            // Each row holds one named column value with a RANK number, tagged by TABLE_UUID and
            // ROW_UUID. One logical row therefore spans several rows here. There is no foreign
            // key, and only TABLE_UUID is indexed, so a lookup by ROW_UUID alone gets no index.
            return (new List<string>()
            {
@"
CREATE TABLE [PELVATRA_FORECASTER_ADHOC_DATA](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[TABLE_UUID] [uniqueidentifier] NOT NULL,
	[ROW_UUID] [uniqueidentifier] NOT NULL,
	[WRITE_TIME_UTC] [datetime] NOT NULL,
	[RANK] [int] NOT NULL,
	[COLUMN_NAME] [nvarchar](256) NOT NULL,
	[COLUMN_VALUE] [nvarchar](256) NOT NULL,
	[COLUMN_HINT] [nvarchar](256) NULL
)
",
@"
CREATE INDEX [IX_TABLE_UUID_BE48A318-358F-40E1-83F6-C7704FC15485] ON [PELVATRA_FORECASTER_ADHOC_DATA] ([TABLE_UUID] ASC)
"
            }).ToArray();
        }

        #endregion
    }
}
