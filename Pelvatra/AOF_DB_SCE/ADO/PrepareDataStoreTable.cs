/*
 * Supplies the SQL Server creation script for the datastore table, whose UUID the custom interval
 * table's foreign key points at. Rows carry audit and lock columns, connection settings for a SQL
 * Server database, sharding and retention values, and a last-used time. A unique index on NAME
 * follows the CREATE TABLE.
 */
using AOF_DATA.Models;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PrepareDataStoreTable : PrepareSqlTables
    {
        public PrepareDataStoreTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_DATASTORE")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(DataStoreTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // TRUSTSERVERCERTIFICATE, ENCRYPT, SHARDING, SHARDING_UNIT, SAVE_RAW_DATA,
            // KEEP_RAW_SHARDING and KEEP_SLA_INTERVAL are NOT NULL with no DEFAULT, so each insert
            // must set them. FOLDER_PATH allows 512 characters, twice the 256 used by the other
            // text columns. The unique IX_NAME index means two datastores cannot share a name.
            return new List<string>(){
@"
CREATE TABLE [PELVATRA_FORECASTER_DATASTORE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[LOCK_STATUS] [int] NULL,
	[LOCK_COMPONENT] [int] NULL,
	[LOCK_USER_TYPE] [int] NULL,
	[LOCK_USER] [nvarchar](256) NULL,
	[LOCK_DOMAIN] [nvarchar](256) NULL,
	[LOCK_MACHINE] [nvarchar](256) NULL,
	[LOCK_MODULE] [nvarchar](256) NULL,
	[LOCK_PROCESS_ID] [int] NULL,
	[LOCK_THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime] NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[SQL_SERVER] [nvarchar](256) NULL,
	[SQL_DATABASE] [nvarchar](256) NULL,
	[SQL_LOGON_USER] [nvarchar](256) NULL,
	[SQL_LOGON_PASSWORD] [nvarchar](256) NULL,
	[TRUSTSERVERCERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL,
	[SQL_SCHEMA] [nvarchar](256) NULL,
	[SHARDING] [int] NOT NULL,
	[SHARDING_UNIT] [int] NOT NULL,
	[SAVE_RAW_DATA] [int] NOT NULL,
	[KEEP_RAW_SHARDING] [int] NOT NULL,
	[KEEP_SLA_INTERVAL] [int] NOT NULL,
	[LAST_USED_UTC] [datetime] NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME] ON [PELVATRA_FORECASTER_DATASTORE] ([NAME] ASC)
"
}.ToArray();
        }
    }
}
