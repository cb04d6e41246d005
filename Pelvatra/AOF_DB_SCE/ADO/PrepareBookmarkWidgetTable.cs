/*
 * Supplies the SQL Server creation script for dashboard widget rows, each owned by a console
 * bookmark row through MOTHER_UUID. The constructor passes the connection string and table name to
 * the PrepareSqlTables base. GetCreationScript returns three statements in order: the table, a
 * foreign key to the bookmark UUID with cascading delete, and an index on MOTHER_UUID.
 */
using AOF_DATA.Models;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PrepareBookmarkWidgetTable : PrepareSqlTables
    {
        public PrepareBookmarkWidgetTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET")
        {

        }

        /// <summary>
        /// Returns the C# name of the BookmarkWidgetTable model type rather than the SQL table
        /// name.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(BookmarkWidgetTable).Name;
        }

        /// <summary>
        /// The foreign key ALTER follows the CREATE TABLE and references the bookmark table, so the
        /// bookmark table's script must have run first. The index is named [MOTHER_UUID], like the
        /// indexes on the log-viewer-other and custom-interval tables. SQL Server scopes index
        /// names to their table, so the shared name does not clash. Deleting a bookmark cascades to
        /// its widgets here.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // The ten fixed SQL_PAR_NAME, SQL_PAR_VALUE and SQL_PAR_TYPE triples store at most ten
            // parameters for the widget's SQL text; an eleventh would need new columns. Each type
            // column holds at most 16 characters. Unlike the bookmark table, most flag columns
            // here are NOT NULL with no DEFAULT, for example INSTANCE_USE_REGEX, STACKED and
            // NO_DST. Every insert must give those columns a value, or SQL Server rejects the row.
            return new List<string>(){
@"
CREATE TABLE [PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[WIDTH] [int] NOT NULL,
	[HEIGHT] [int] NOT NULL,
	[COL] [int] NULL,
	[ROW] [int] NULL,
	[RANK] [int] NOT NULL,
	[TYPE] [int] NOT NULL,
	[BACKGROUND] [nvarchar](256) NULL,
	[USE_SQL] [int] NOT NULL,
	[SQL] [ntext] NULL,
	[IS_SP] [bit] NOT NULL,
	[SQL_PAR_NAME_1] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_1] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_1] [nvarchar](16) NULL,
	[SQL_PAR_NAME_2] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_2] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_2] [nvarchar](16) NULL,
	[SQL_PAR_NAME_3] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_3] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_3] [nvarchar](16) NULL,
	[SQL_PAR_NAME_4] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_4] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_4] [nvarchar](16) NULL,
	[SQL_PAR_NAME_5] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_5] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_5] [nvarchar](16) NULL,
	[SQL_PAR_NAME_6] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_6] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_6] [nvarchar](16) NULL,
	[SQL_PAR_NAME_7] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_7] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_7] [nvarchar](16) NULL,
	[SQL_PAR_NAME_8] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_8] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_8] [nvarchar](16) NULL,
	[SQL_PAR_NAME_9] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_9] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_9] [nvarchar](16) NULL,
	[SQL_PAR_NAME_10] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_10] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_10] [nvarchar](16) NULL,
	[CREDENTIAL] [nvarchar](256) NULL,
	[USE_TRUSTED_CONNECTION] [bit] NOT NULL,
	[VALUE_TYPE] [int] NOT NULL,
	[DB_LOCATION] [int] NOT NULL,
	[DATASTORE] [nvarchar](256) NULL,
	[TAG] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[OBJECT] [nvarchar](256) NULL,
	[COUNTER] [nvarchar](256) NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[INSTANCE_USE_REGEX] [bit] NOT NULL,
	[INSTANCE_EXCLUDE] [bit] NOT NULL,
	[SCALE] [int] NULL,
	[RESOLUTION] [int] NOT NULL,
	[RESOLUTION_UNIT] [int] NOT NULL,
	[COMBINE_SHARDINGS] [bit] NOT NULL,
	[USE_DATA_AVER] [bit] NOT NULL,
	[USE_DATA_MAX] [bit] NOT NULL,
	[USE_DATA_MIN] [bit] NOT NULL,
	[DATA_AUTO_RANGE] [bit] NOT NULL,
	[DATA_RANGE_MAX] [int] NULL,
	[DATA_RANGE_MIN] [int] NULL,
	[INCLUDE_UP_DOWN_TIME] [bit] NOT NULL,
	[SLA_INSTANCE_ANY] [bit] NOT NULL,
	[SLA_INSTANCE] [nvarchar](256) NULL,
	[SLA_INSTANCE_IF_CONDITION] [int] NULL,
	[SLA_INSTANCE_MATCH_CASE] [bit] NOT NULL,
	[SLA_INSTANCE_MATCH_WHOLE_WORD] [bit] NOT NULL,
	[SLA_METHOD] [nvarchar](256) NULL,
	[GROUP_BY_NODE] [bit] NOT NULL,
	[IGNORE_INTERVAL_LESS_THAN] [int] NOT NULL,
	[SERIES_NAME] [int] NOT NULL,
	[TITLE] [nvarchar](256) NULL,
	[SUBTITLE] [ntext] NULL,
	[SPLIT] [nvarchar](16) NULL,
	[VALUE_TITLE] [nvarchar](256) NULL,
	[VALUE_LABEL_ALIGN] [int] NULL,
	[TOP_N] [int] NULL,
	[PERF_ASCENDING] [bit] NOT NULL,
	[INTERPOLATENULLS] [bit] NOT NULL,
	[TZ] [nvarchar](256) NULL,
	[NO_DST] [bit] NOT NULL,
	[DIGITAL_CLOCK] [bit] NOT NULL,
	[DIGITAL_COLOR] [nvarchar](256) NULL,
	[FONT_SIZE] [nvarchar](256) NULL,
	[DIGITAL_FORMAT] [nvarchar](256) NULL,
	[LISTVIEW] [bit] NOT NULL,
	[SUPERCONSOLE] [nvarchar](256) NULL,
	[MAP] [nvarchar](256) NULL,
	[LEGEND] [nvarchar](256) NULL,
	[USE_MARKERS] [bit] NOT NULL,
	[STACKED] [bit] NOT NULL,
	[REGION] [nvarchar](256) NULL,
	[PROVINCE_RESOLUTION] [bit] NOT NULL,
	[ADHOC_TABLE_ID] [nvarchar](256) NULL,
	[ADHOC_DISPLAY_COLUMNS] [ntext] NULL,
	[ADHOC_FILTER] [ntext] NULL,
	[ADHOC_SORT] [ntext] NULL,
	[LAST_X] [int] NULL
)
",
@"
ALTER TABLE [PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET] ADD CONSTRAINT [FK_AOF_BOOKMARKWIDGET_BOOKMARK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [PELVATRA_FORECASTER_CONSOLE_BOOKMARK] ([UUID])
ON DELETE CASCADE
",
@"
CREATE INDEX [MOTHER_UUID] ON [PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET] ([MOTHER_UUID] ASC)
"
}.ToArray();
        }
    }
}
