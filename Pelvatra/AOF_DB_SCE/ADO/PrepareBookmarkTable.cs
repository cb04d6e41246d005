/*
 * Supplies the SQL Server creation script for the console bookmark table, whose UUID column the
 * widget and log-viewer-other tables point at through their foreign keys. The constructor hands
 * the connection string and table name to the PrepareSqlTables base, with null as the second
 * argument. GetSchemaCheckObjectName reports the model class name. GetCreationScript returns two
 * statements: the CREATE TABLE, then a unique index on NAME.
 */
using AOF_DATA.Models;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PrepareBookmarkTable : PrepareSqlTables
    {
        /// <summary>
        /// This table name has to match the name used in the statements below and the name
        /// referenced by the foreign keys of the widget and log-viewer-other tables.
        /// </summary>
        public PrepareBookmarkTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_CONSOLE_BOOKMARK")
        {

        }

        /// <summary>
        /// Returns the C# name of the BookmarkTable model type, not the SQL table name, so renaming
        /// that type changes this string.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(BookmarkTable).Name;
        }

        /// <summary>
        /// The CREATE TABLE comes first in the array because the unique index that follows needs
        /// the table to exist. The IX_NAME index makes NAME unique across bookmarks, so inserting a
        /// second row with an equal name fails. Under a case-insensitive collation, names that
        /// differ only in letter case also clash.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // ROWVERSION is a SQL Server timestamp that the server fills and changes on each
            // insert and update, so inserts must not supply it. MD5_CHECKSUM holds 32 characters,
            // the length of an MD5 digest written as hex (16 bytes, two digits each). Most columns
            // beyond the identity, audit and DISCRIMINATOR block are nullable. The exceptions are
            // NAME, BUNDLED, USE_AS_DEFAULT, USE_DATE_RANGE, PAST, PAST_UNIT, USE_DATE_UTC and
            // SERIES_NAME. Since none of these has a DEFAULT, every insert must give them a value.
            return new List<string>(){
@"
CREATE TABLE [PELVATRA_FORECASTER_CONSOLE_BOOKMARK](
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
	[DISCRIMINATOR] [nvarchar](128) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[USE_AS_DEFAULT] [bit] NOT NULL,
	[GROUP] [nvarchar](256) NULL,
	[DATASTORE] [nvarchar](256) NULL,
	[USE_DATE_RANGE] [bit] NOT NULL,
	[PAST] [int] NOT NULL,
	[PAST_UNIT] [int] NOT NULL,
	[START_DATETIME] [datetime] NULL,
	[END_DATETIME] [datetime] NULL,
	[USE_DATE_UTC] [bit] NOT NULL,
	[DISPLAY_DATETIME_FORMAT] [nvarchar](256) NULL,
	[SERIES_NAME] [int] NOT NULL,
	[TITLE] [nvarchar](256) NULL,
	[SUBTITLE] [ntext] NULL,
	[COLOR_SCHEME] [nvarchar](256) NULL,
	[REFRESH_INTERVAL] [int] NULL,
	[MACHINE] [nvarchar](256) NULL,
	[PERF_TAG] [nvarchar](256) NULL,
	[OBJECT] [nvarchar](256) NULL,
	[COUNTER] [nvarchar](256) NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[INSTANCE_USE_REGEX] [bit] NULL,
	[INSTANCE_EXCLUDE] [bit] NULL,
	[SCALE] [int] NULL,
	[RESOLUTION] [int] NULL,
	[RESOLUTION_UNIT] [int] NULL,
	[COMBINE_SHARDINGS] [bit] NULL,
	[USE_DATA_AVER] [bit] NULL,
	[USE_DATA_MAX] [bit] NULL,
	[USE_DATA_MIN] [bit] NULL,
	[DATA_AUTO_RANGE] [bit] NULL,
	[DATA_RANGE_MAX] [int] NULL,
	[DATA_RANGE_MIN] [int] NULL,
	[VALUE_TITLE] [nvarchar](256) NULL,
	[PERF_TOP_N] [int] NULL,
	[PERF_ASCENDING] [bit] NULL,
	[INTERPOLATENULLS] [bit] NULL,
	[PERF_EXTRAPOLATE] [int] NULL,
	[PERF_REGRESSION] [int] NULL,
	[SLA_MACHINE] [nvarchar](256) NULL,
	[SLA_TAG] [nvarchar](256) NULL,
	[SLA_INSTANCE_ANY] [bit] NULL,
	[SLA_INSTANCE] [nvarchar](256) NULL,
	[SLA_INSTANCE_IF_CONDITION] [int] NULL,
	[SLA_INSTANCE_MATCH_CASE] [bit] NULL,
	[SLA_INSTANCE_MATCH_WHOLE_WORD] [bit] NULL,
	[SLA_METHOD] [nvarchar](256) NULL,
	[GROUP_BY_NODE] [bit] NULL,
	[IGNORE_INTERVAL_LESS_THAN] [int] NULL,
	[SLA_TOP_N] [int] NULL,
	[SLA_ASCENDING] [bit] NULL,
	[DESIGN_WIDTH] [int] NULL,
	[LOG_TABLE_NAME] [nvarchar](256) NULL,
	[GRAPH_TYPE] [int] NULL,
	[DATETIME_FORMAT] [int] NULL,
	[LOGVIEW_VALUE_TITLE] [nvarchar](256) NULL,
	[STACKED] [bit] NULL,
	[SELECT_COLUMN_NAMES] [ntext] NULL,
	[GROUP_COLUMN_NAMES] [ntext] NULL,
	[AGGREGATE_COLUMN_NAME] [nvarchar](256) NULL,
	[AGGREGATE_METHOD] [int] NULL,
	[RESULT_LIMIT] [int] NULL,
	[DESCRIPTION_COLUMN_NAME] [nvarchar](256) NULL,
	[LOG_TYPE] [nvarchar](256) NULL,
	[SEVERITY] [ntext] NULL,
	[MACHINES] [ntext] NULL,
	[LOGVIEW_TAG] [nvarchar](256) NULL,
	[EVENT_ID] [ntext] NULL,
	[EVENT_SOURCE] [ntext] NULL,
	[EVENT_SOURCE_CONDITION] [int] NULL,
	[EVENT_SOURCE_MATCH_CASE] [bit] NULL,
	[EVENT_SOURCE_MATCH_WHOLE_WORDS] [bit] NULL,
	[EVENT_USER] [ntext] NULL,
	[EVENT_USER_CONDITION] [int] NULL,
	[EVENT_USER_MATCH_CASE] [bit] NULL,
	[EVENT_USER_MATCH_WHOLE_WORDS] [bit] NULL,
	[EVENT_CATEGORY] [ntext] NULL,
	[EVENT_CATEGORY_CONDITION] [int] NULL,
	[EVENT_CATEGORY_MATCH_CASE] [bit] NULL,
	[EVENT_CATEGORY_MATCH_WHOLE_WORDS] [bit] NULL,
	[EVENT_BODY] [ntext] NULL,
	[EVENT_BODY_CONDITION] [int] NULL,
	[EVENT_BODY_MATCH_CASE] [bit] NULL,
	[EVENT_BODY_MATCH_WHOLE_WORDS] [bit] NULL,
	[OTHER_FILTER] [ntext] NULL,
	[REPOSITORY] [ntext] NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME] ON [PELVATRA_FORECASTER_CONSOLE_BOOKMARK] ([NAME] ASC)
"
}.ToArray();
        }
    }
}
