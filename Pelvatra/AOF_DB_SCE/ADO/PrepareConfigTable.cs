/*
 * Supplies the SQL Server creation script for a key and value configuration table with audit
 * columns, an MD5 checksum and a rowversion. It passes its connection string and table name to the
 * PrepareSqlTables base.
 */
using AOF_DATA.Models;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PrepareConfigTable : PrepareSqlTables
    {
        public PrepareConfigTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_CONFIGURATION")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(ConfigTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique IX_NAME index on KEY_NAME allows one row per key, so an insert with an
            // existing key fails instead of adding a duplicate. KEY_VALUE and KEY_TYPE may both be
            // NULL.
            return new List<string>(){
@"
CREATE TABLE [PELVATRA_FORECASTER_CONFIGURATION](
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
	[KEY_VALUE] [ntext] NULL,
	[KEY_TYPE] [int] NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME] ON [PELVATRA_FORECASTER_CONFIGURATION] ([KEY_NAME] ASC)
"
}.ToArray();
        }
    }
}
