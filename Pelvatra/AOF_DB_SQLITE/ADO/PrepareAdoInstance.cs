/*
 * Supplies SQL creation scripts for nine tables, with one small subclass of the shared
 * PrepareSqlTables base per table. Each subclass passes the base its connection string and the
 * exact table name. It returns a model type name from AOF_DATA.Models through
 * GetSchemaCheckObjectName. It also returns, from GetCreationScript, an ordered array whose first
 * statement creates the table and whose remaining statements add indexes to it. Four child tables
 * point at a parent through a MOTHER_UUID foreign key with ON DELETE CASCADE: custom intervals at
 * the datastore table, widgets and log-viewer "other" rows at the bookmark table, and raw samples
 * at the perf-data mother table.
 */
using AOF_DATA.Models;
using System.Collections.Generic;
using System.Linq;

namespace AOF_DB_SQLITE.ADO
{
	/// <summary>
	/// Prepares the datastore table, which holds one named row per datastore with audit, lock,
	/// access, SQL connection, sharding and keep settings; the custom-interval table refers to its
	/// UUID.
	/// </summary>
	public class PrepareDataStoreTable : AOF_DB_SQLITE.Common.PrepareSqlTables
	{
		/// <summary>
		/// The table name given here has to match the literal in the CREATE TABLE and CREATE INDEX
		/// text below, and the custom-interval foreign key repeats the same literal, so a rename
		/// must touch all of them.
		/// </summary>
		public PrepareDataStoreTable(string connectionString) :
			base(connectionString, null, "PELVATRA_FORECASTER_DATASTORE") { }

		/// <summary>
		/// typeof(...).Name gives the simple class name without namespace, so this returns
		/// "DataStoreTable"; renaming that model class changes the returned string.
		/// </summary>
		public override string GetSchemaCheckObjectName()
		{
			return typeof(DataStoreTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// Statements are kept in insertion order and returned as an array, so the CREATE TABLE
			// comes before the index that needs the table to exist.
			var script = new List<string>();
			// Every NOT NULL column without a default must be supplied on insert or the row is
			// rejected, including NAME, BUNDLED, TRUSTSERVERCERTIFICATE, ENCRYPT, MD5_CHECKSUM and
			// the five SHARDING/KEEP/SAVE integers. MD5_CHECKSUM allows 32 characters, which is
			// exactly a 16-byte MD5 digest written as hexadecimal.
			script.Add(@"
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
	[ROWVERSION] [timestamp] NULL,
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
");
			// The unique index turns NAME into a second key, so inserting a row, or renaming one,
			// to a name already present fails with a constraint error instead of creating a
			// duplicate.
			script.Add(
@"
CREATE UNIQUE INDEX [IX_NAME_7F71DB87-82C4-458B-AD87-54E3D033D9C1] ON [PELVATRA_FORECASTER_DATASTORE] ([NAME] ASC)
"
			);
			return script.ToArray();
		}
	}

	/// <summary>
	/// Prepares the child table of the datastore table, which holds interval, unit and
	/// keep-sharding entries for each datastore.
	/// </summary>
	public class PrepareDataStoreCustomIntervalTable : AOF_DB_SQLITE.Common.PrepareSqlTables
	{
		public PrepareDataStoreCustomIntervalTable(string connectionString) :
			base(connectionString, null, "PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL") { }

		public override string GetSchemaCheckObjectName()
		{
			// Returns "DataStoreCustomIntervalTable", the simple name of the matching model class.
			return typeof(DataStoreCustomIntervalTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			var script = new List<string>();
			// MOTHER_UUID must equal an existing datastore UUID wherever foreign keys are
			// enforced, and deleting that datastore row removes its interval rows through ON
			// DELETE CASCADE.
			script.Add(
@"
CREATE TABLE [PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INTERVAL] [int] NOT NULL,
	[INTERVAL_UNIT] [int] NOT NULL,
	[KEEP_SHARDING] [int] NOT NULL,

	CONSTRAINT [FK_AOF_DATASTORECUSTOMINTERVAL_DATASTORE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [PELVATRA_FORECASTER_DATASTORE] ([UUID])
	ON DELETE CASCADE
)
"
			);
			// The index is not unique, so one datastore may own many interval rows. It serves
			// lookups by parent and the cascading delete.
			script.Add(
@"
CREATE INDEX [MOTHER_UUID_0AFEF95E-EA17-4B15-B073-875D8C78073F] ON [PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL] ([MOTHER_UUID] ASC)
"
			);

			return script.ToArray();
		}
	}

	/// <summary>
	/// Prepares a key/value configuration table that is keyed by UUID and has a unique KEY_NAME.
	/// </summary>
	public class PrepareConfigTable : AOF_DB_SQLITE.Common.PrepareSqlTables
	{
		public PrepareConfigTable(string connectionString) :
			base(connectionString, null, "PELVATRA_FORECASTER_CONFIGURATION") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(ConfigTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			var script = new List<string>();
			// KEY_VALUE is nullable ntext, so a key may be stored with no value. KEY_TYPE is a
			// nullable int alongside it, which the layout table below does not have.
			script.Add(@"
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
	[ROWVERSION] [timestamp] NULL,
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL,
	[KEY_TYPE] [int] NULL
)
"
			);
			// Unique on KEY_NAME, so each configuration key appears once; writing a second row
			// with the same key name fails instead of adding another row.
			script.Add(
@"
CREATE UNIQUE INDEX [IX_NAME_8F6AB776-8928-4E9F-9A48-621201B5B2E1] ON [PELVATRA_FORECASTER_CONFIGURATION] ([KEY_NAME] ASC)
"
			);
			return script.ToArray();
		}
	}

	/// <summary>
	/// Prepares a table with the same key/value shape as the configuration table but without
	/// KEY_TYPE.
	/// </summary>
	public class PreparePerfViewLayoutTable : AOF_DB_SQLITE.Common.PrepareSqlTables
	{
		public PreparePerfViewLayoutTable(string connectionString) :
			base(connectionString, null, "PELVATRA_FORECASTER_PERFVIEW_LAYOUT") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(PerfViewLayoutTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			var script = new List<string>();
			script.Add(@"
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
	[ROWVERSION] [timestamp] NULL,
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL
)
"
			);
			// KEY_NAME is unique within this table only, independently of the configuration table,
			// so the same key name can exist in both tables.
			script.Add(
@"
CREATE UNIQUE INDEX [IX_NAME_5A94B7F8-16FA-4DA4-B9BB-1F5B9FB6A662] ON [PELVATRA_FORECASTER_PERFVIEW_LAYOUT] ([KEY_NAME] ASC)
"
			);
			return script.ToArray();
		}
	}

	/// <summary>
	/// Prepares the bookmark table, which is the parent of both the widget table and the log-viewer
	/// "other" table; both cascade from its UUID.
	/// </summary>
	public class PrepareBookmarkTable : AOF_DB_SQLITE.Common.PrepareSqlTables
	{
		public PrepareBookmarkTable(string connectionString) :
			base(connectionString, null, "PELVATRA_FORECASTER_CONSOLE_BOOKMARK") { }

		/// <summary>
		/// Returns "BookmarkTable" as the schema-check name.
		/// </summary>
		public override string GetSchemaCheckObjectName()
		{
			return typeof(BookmarkTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			var script = new List<string>();
			// Besides the audit columns, DISCRIMINATOR, NAME, BUNDLED, USE_AS_DEFAULT,
			// USE_DATE_RANGE, PAST, PAST_UNIT, USE_DATE_UTC and SERIES_NAME are NOT NULL and must
			// be given on every insert; all the perf, SLA, log and event columns may stay NULL.
			// GROUP is bracketed because it is an SQL keyword.
			script.Add(@"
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
	[ROWVERSION] [timestamp] NULL,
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
"
			);
			// Bookmark names are unique across the whole table, whatever the DISCRIMINATOR value,
			// so two bookmarks of different kinds still cannot share a name.
			script.Add(
@"
CREATE UNIQUE INDEX [IX_NAME_39AFDDE7-74E6-4EBD-AC51-CF2EB70D2E54] ON [PELVATRA_FORECASTER_CONSOLE_BOOKMARK] ([NAME] ASC)
"
			);
			return script.ToArray();
		}
	}

	/// <summary>
	/// Prepares the table of widget rows, each of which belongs to one bookmark row through
	/// MOTHER_UUID.
	/// </summary>
	public class PrepareBookmarkWidgetTable : AOF_DB_SQLITE.Common.PrepareSqlTables
	{
		public PrepareBookmarkWidgetTable(string connectionString) :
			base(connectionString, null, "PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(BookmarkWidgetTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			var script = new List<string>();
			// The parameters are ten fixed name/value/type column triples, so a widget holds at
			// most ten of them and each type string is limited to 16 characters. Unlike the
			// bookmark table, many flag columns here are NOT NULL. Deleting the parent bookmark
			// deletes its widgets by cascade.
			script.Add(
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
	[LAST_X] [int] NULL,

	CONSTRAINT [FK_AOF_BOOKMARKWIDGET_BOOKMARK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [PELVATRA_FORECASTER_CONSOLE_BOOKMARK] ([UUID])
	ON DELETE CASCADE
)
"
			);
			// A non-unique index on the parent key, so a bookmark may hold any number of widgets,
			// and the cascade from the bookmark table can find them by MOTHER_UUID.
			script.Add(
@"
CREATE INDEX [MOTHER_UUID_F2BABD39-B45D-4427-BE64-139822015B53] ON [PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET] ([MOTHER_UUID] ASC)
"
			);
			return script.ToArray();
		}
	}

	/// <summary>
	/// Prepares the table of name/value filter rows with a condition and match flags, each owned by
	/// a bookmark row.
	/// </summary>
	public class PrepareBookmarkLogViewerOtherTable : AOF_DB_SQLITE.Common.PrepareSqlTables
	{
		public PrepareBookmarkLogViewerOtherTable(string connectionString) :
			base(connectionString, null, "PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(BookmarkLogViewerOtherTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			var script = new List<string>();
			// NAME, CONDITION, MATCH_CASE and MATCH_WHOLE_WORDS are required, while VALUE may be
			// NULL. The rows are removed together with their bookmark through ON DELETE CASCADE.
			script.Add(
@"
CREATE TABLE [PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[VALUE] [nvarchar](256) NULL,
	[CONDITION] [int] NOT NULL,
	[MATCH_CASE] [bit] NOT NULL,
	[MATCH_WHOLE_WORDS] [bit] NOT NULL,

	CONSTRAINT [FK_AOF_BOOKMARKLOGVIEWEROTHER_BOOKMARK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [PELVATRA_FORECASTER_CONSOLE_BOOKMARK] ([UUID])
	ON DELETE CASCADE
)
"
			);
			// Only MOTHER_UUID is indexed and the index is not unique, so one bookmark may carry
			// several rows, including rows that repeat the same NAME.
			script.Add(
@"
CREATE INDEX [MOTHER_UUID_8F10EE83-B36C-4244-9CB6-93C37434DF48] ON [PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER] ([MOTHER_UUID] ASC)
"
			);
			return script.ToArray();
		}
	}

	/// <summary>
	/// Prepares the parent table for performance data: per UUID it stores MACHINE, OBJECT and
	/// COUNTER (required), optional PORT, INSTANCE, DATASTORE and VENDOR, nullable start and end
	/// snap times, and TOTAL/AVERVAL/MAXVAL/MINVAL/LASTVAL summary columns.
	/// </summary>
	public class PreparePerfDataMotherTable : AOF_DB_SQLITE.Common.PrepareSqlTables
	{
		public PreparePerfDataMotherTable(string connectionString) :
			base(connectionString, null, "PELVATRA_FORECASTER_PRD_MOTHER") { }

		public override string GetSchemaCheckObjectName()
		{
			// Returns "PerfDataMotherTable" as the schema-check name.
			return typeof(PerfDataMotherTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			var script = new List<string>();
			// Only UUID is a key here; nothing in this schema stops two rows from having the same
			// machine, object, counter and instance.
			script.Add(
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
"
			);
			// The MACHINE index is not unique, so many mother rows may share a machine; it speeds
			// filtering by machine and does not enforce anything.
			script.Add(
@"
CREATE INDEX [IX_NAME_50DAD0FC-69D7-495C-A1A0-85FC5CE87460] ON [PELVATRA_FORECASTER_PRD_MOTHER] ([MACHINE] ASC)
"
			);
			return script.ToArray();
		}
	}

	/// <summary>
	/// Prepares the raw metric sample table, where each sample is tied to a perf-data mother row.
	/// </summary>
	public class PreparePerfDataDaughterRawTable : AOF_DB_SQLITE.Common.PrepareSqlTables
	{
		public PreparePerfDataDaughterRawTable(string connectionString) :
			base(connectionString, null, "PELVATRA_FORECASTER_PRD_DAUGHTER_RAW") { }

		public override string GetSchemaCheckObjectName()
		{
			// Returns "PerfDataDaughterRawTable" as the schema-check name.
			return typeof(PerfDataDaughterRawTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			var script = new List<string>();
			// The key is an integer ID rather than a uniqueidentifier as in the other tables.
			// METRIC and SNAP_TIME_UTC are required, and deleting a mother row deletes every
			// sample attached to it.
			script.Add(
@"
CREATE TABLE [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW](
    [ID] [integer] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[METRIC] [float] NOT NULL,
	[SNAP_TIME_UTC] [datetime] NOT NULL,

	CONSTRAINT [FK_AOF_PERFDATADAUGHTERRAW_PERFDATAMOTHER_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [PELVATRA_FORECASTER_PRD_MOTHER] ([UUID])
	ON DELETE CASCADE
)
"
			);
			// This index serves fetching all samples of one mother and the cascading delete from
			// the mother table.
			script.Add(
@"
CREATE INDEX [MOTHER_UUID_1BC267DE-3545-4328-97DB-CC099D7B9955] ON [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW] ([MOTHER_UUID] ASC)
"
			);
			// This separate single-column index on SNAP_TIME_UTC supports time-range filters
			// across all mothers. It does not cover the pair (MOTHER_UUID, SNAP_TIME_UTC)
			// together.
			script.Add(
@"
CREATE INDEX [IX_SNAP_TIME_DA048731-2105-4873-8034-6E02FB7F859C] ON [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW] ([SNAP_TIME_UTC] ASC)
"
			);
			// Returns three statements in order: the table, then the MOTHER_UUID index, then the
			// time index.
			return script.ToArray();
		}
	}
}
