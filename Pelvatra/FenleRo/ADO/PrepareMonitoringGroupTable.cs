/*
 * Supplies the SQL Server statements and schema-check name used to prepare the
 * VALNEVO_MONITORING_GROUP table, as an override of PrepareSqlTables. The constructor passes the
 * connection string and table name to the base class. GetSchemaCheckObjectName names the matching
 * model type. GetCreationScript returns the statements in the order they must run: the table
 * first, then a unique index on NAME.
 */
using System.Collections.Generic;
using FenleRo.Common;
using PelvatraAtlas_DATA.Models;

namespace FenleRo.ADO
{
    public class PrepareMonitoringGroupTable : PrepareSqlTables
    {
        public PrepareMonitoringGroupTable(string connectionString)
            : base(connectionString, null, "VALNEVO_MONITORING_GROUP")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the simple class name without its namespace, so renaming
            // MonitoringGroupTable changes this string.
            return typeof(MonitoringGroupTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The CREATE INDEX entry refers to the table, so it must stay after CREATE TABLE. The
            // unique index makes SQL Server reject a second row with the same NAME. NAME can be an
            // index key only because it is nvarchar(256); most other text columns here are ntext,
            // which SQL Server cannot index.
            return new List<string>
                {
                    #region table script

                    @"
CREATE TABLE [VALNEVO_MONITORING_GROUP](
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
	[ROWVERSION] [timestamp] NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[SQL_QUERY] [ntext] NULL,
	[NODES] [ntext] NULL,
	[EXCLUDE_NODES] [ntext] NULL,
	[DYNAMIC] [bit] NOT NULL,
	[NODE_NAME_TYPE] [int] NOT NULL,
	[NODE_NAME] [ntext] NULL,
	[NODE_NAME_IF_CONDITION] [int] NULL,
	[NODE_NAME_MATCH_CASE] [bit] NOT NULL,
	[NODE_NAME_MATCH_WHOLE_WORD] [bit] NOT NULL,
	[TOOLSET] [ntext] NULL,
	[NODE_TYPE] [ntext] NULL,
	[LOCATION] [ntext] NULL,
	[CONTACT] [ntext] NULL,
	[TAG] [ntext] NULL,
	[APPLICATION] [ntext] NULL,
	[ROLE] [ntext] NULL,
	[TIER] [int] NULL,
	[MONITOR_LEVEL] [int] NULL,
	[EXCLUDE_IGNORED] [bit] NOT NULL,
	[CRITICAL_ONLY] [bit] NOT NULL,
	[INSTALLED] [int] NULL,
	[HOSTING] [int] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
"
                    , @"
CREATE UNIQUE INDEX [IX_NAME_5F7CED2A-620B-4690-A4B6-FEB9D0522C37] ON [VALNEVO_MONITORING_GROUP] ([NAME] ASC)
"
                    #endregion
                }
                .ToArray();
        }
    }
}
