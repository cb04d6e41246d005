/*
 * Supplies the SQL Server creation script for a perfview layout table of named text values, with
 * audit columns, an MD5 checksum and a rowversion. It matches the configuration table's columns
 * except that it has no KEY_TYPE.
 */
using AOF_DATA.Models;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PreparePerfViewLayoutTable : PrepareSqlTables
    {
        public PreparePerfViewLayoutTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_PERFVIEW_LAYOUT")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(PerfViewLayoutTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique IX_NAME index on KEY_NAME holds one layout per key, so an insert with an
            // existing key fails. KEY_VALUE is ntext and may be NULL.
            return new List<string>(){
@"
CREATE TABLE [PELVATRA_FORECASTER_PERFVIEW_LAYOUT](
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
	[ROWVERSION] [timestamp] NOT NULL,
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME] ON [PELVATRA_FORECASTER_PERFVIEW_LAYOUT] ([KEY_NAME] ASC)
"
}.ToArray();
        }
    }
}
