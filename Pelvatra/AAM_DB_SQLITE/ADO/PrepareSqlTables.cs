/*
 * Defines one schema-preparation class per table. Each class passes its connection string, a null
 * second argument and its table name to the PrepareSqlTables base constructor. Each overrides
 * GetSchemaCheckObjectName, which returns the short name of a matching AAM_DATA model type, and
 * GetCreationScript, which returns SQL statements: the table first, then an index on it. The
 * tables form a tree joined by MOTHER_UUID foreign keys. The console table parents the keyword and
 * instance tables, and the instance table parents the two memo tables and the three escalation
 * tables. The runtime-stat and alert tables stand alone.
 */
using System.Collections.Generic;
using System.Linq;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
  #region AAMRuntimeStat

  /// <summary>
  /// Describes a stand-alone table of named, dated rows holding only integer counters besides NAME,
  /// VENDOR and CATEGORY; it has no foreign keys, so its rows can be written without any other
  /// table existing.
  /// </summary>
  public class PrepareAAMRuntimeStatTable:PrepareSqlTables
  {
    /// <summary>
    /// The third argument is the same table name written into every statement of GetCreationScript,
    /// so a rename has to change both places together.
    /// </summary>
    public PrepareAAMRuntimeStatTable(string connectionString):base(connectionString, null, "VALNEVO_AAM_RUNTIME_STAT")
    {
    }

    /// <summary>
    /// typeof(...).Name gives the class name without its namespace, here "AAMRuntimeStatTable", so
    /// renaming or moving the model class changes or keeps this string accordingly; it is a
    /// different identifier from the SQL table name passed to the base.
    /// </summary>
    public override string GetSchemaCheckObjectName()
    {
      return typeof(AAM_DATA.Models.AAMRuntimeStatTable).Name;
    }

    /// <summary>
    /// The list is built in order, table then index: the CREATE INDEX statement names the table, so
    /// running it before the CREATE TABLE statement would fail because the table does not yet
    /// exist.
    /// </summary>
    protected override string[] GetCreationScript()
    {
      // Each verbatim string holds one statement; the newlines at its start and end are only
      // whitespace to SQL. The unique index on NAME plus DATE allows one row per pair, so
      // inserting a second row with the same name and date fails with a constraint error instead
      // of adding a row, while the same name on another date is accepted.
      return new List<string>
             {
             @"
CREATE TABLE [VALNEVO_AAM_RUNTIME_STAT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DATE] [datetime] NOT NULL,
	[CATEGORY] [int] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,
	[REQUEST] [int] NOT NULL,
	[INSTANCE] [int] NOT NULL,
	[ALERT] [int] NOT NULL,
	[DISCARDED] [int] NOT NULL
)
",
             @"
CREATE UNIQUE INDEX [IX_NAME_E5EC3A14-B933-4F36-8C3B-BFE3858CA87D] ON [VALNEVO_AAM_RUNTIME_STAT] ([NAME] ASC, [DATE] ASC)
"
             }.ToArray();
    }

  }

  #endregion

  #region Alert

  /// <summary>
  /// Describes the widest table in the file; nearly every column allows NULL, and only UUID, the
  /// create and modify times, MD5_CHECKSUM, DISCRIMINATOR, NAME and BUNDLED must be filled on every
  /// insert.
  /// </summary>
  public class PrepareAlertTable : PrepareSqlTables
  {
    /// <summary>
    /// No foreign key points to or from this table, so it can be created in any order relative to
    /// the other tables here.
    /// </summary>
    public PrepareAlertTable(string connectionString):base(connectionString, null, "VALNEVO_AAM_ALERT")
    {
    }

    /// <summary>
    /// Yields "AlertTable", which differs from the SQL table name given to the base constructor;
    /// the two are kept as separate identifiers.
    /// </summary>
    public override string GetSchemaCheckObjectName()
    {
      return typeof(AAM_DATA.Models.AlertTable).Name;
    }

    /// <summary>
    /// The unique index is on NAME alone, so two rows can never share a name even if their
    /// DISCRIMINATOR values differ. MD5_CHECKSUM is sized at 32 characters, the length of an MD5
    /// digest written in hexadecimal.
    /// </summary>
    protected override string[] GetCreationScript()
    {
      return new List<string>
             {
             @"
CREATE TABLE [VALNEVO_AAM_ALERT](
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
	[ALERT_TYPE] [nvarchar](256) NULL,
	[ALERT_SUBTYPE] [nvarchar](256) NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[CALLER_ID] [nvarchar](256) NULL,
	[ASSIGNMENT_GROUP_ID] [nvarchar](256) NULL,
	[SERVICENOW_SUMMARY] [ntext] NULL,
	[SERVICENOW_MESSAGE] [ntext] NULL,
	[SERVICENOW_COMMENT] [ntext] NULL,
	[SERVICENOW_PARAMETER_JSON] [ntext] NULL,
	[PRIORITY] [nvarchar](256) NULL,
	[OPSGENIE_MESSAGE] [ntext] NULL,
	[OPSGENIE_DESCTEXT] [ntext] NULL,
	[NOTE] [ntext] NULL,
	[TEAMS] [nvarchar](256) NULL,
	[RECIPIENTS] [nvarchar](256) NULL,
	[ACTIONS] [nvarchar](256) NULL,
	[TAGS] [nvarchar](256) NULL,
	[OPSGENIE_PARAMETER_JSON] [ntext] NULL,
	[SERVICEMANAGER_PARAMETER_JSON] [ntext] NULL,
	[COMMAND_LINE] [ntext] NULL,
	[REPEAT] [int] NULL,
	[WAVEFILE] [ntext] NULL,
	[COMMAND] [nvarchar](512) NULL,
	[ARGUMENTS] [ntext] NULL,
	[COMMAND_TIMEOUT] [int] NULL,
	[NO_LOG] [bit] NULL,
	[TEAMS_ID] [nvarchar](256) NULL,
	[TEAMS_CHANNEL_ID] [nvarchar](256) NULL,
	[TEAMS_POWER_AUTOMATE_URL] [ntext] NULL,
	[TEAMS_MESSAGE_TYPE] [int] NULL,
	[TEAMS_IMPORTANCE] [int] NULL,
	[TEAMS_MESSAGE] [ntext] NULL,
	[EMAIL_TYPE] [int] NULL,
	[EMAIL_TO] [nvarchar](256) NULL,
	[EMAIL_CC] [nvarchar](256) NULL,
	[SENDER_NAME] [nvarchar](256) NULL,
	[REPLY_TO] [nvarchar](256) NULL,
	[IMPORTANCE] [int] NULL,
	[SUBJECT] [nvarchar](256) NULL,
	[EMAIL_MESSAGE] [ntext] NULL,
	[ATTACH] [nvarchar](512) NULL,
	[EMAIL_REPLACE_ESCALATION_RECIPIENTS] [bit] NULL,
	[EMAIL_USE_PLAIN_TEXT] [bit] NULL,
	[EMAIL_INCLUDE_CORRELATION] [bit] NULL,
	[EMAIL_CORRELATION_PAST] [int] NULL,
	[EMAIL_CORRELATION_PAST_UNIT] [int] NULL,
	[EMAIL_CORRELATION_LAYOUT] [int] NULL,
	[EMAIL_RUN_REPORT] [nvarchar](256) NULL,
	[EMAIL_REPORT_NODES] [nvarchar](256) NULL,
	[EMAIL_REPORT_PAST] [int] NULL,
	[EMAIL_REPORT_PAST_UNIT] [int] NULL,
	[EMAIL_REPORT_UNTIL_PAST_END] [bit] NULL,
	[EVENT_ID] [int] NULL,
	[SEVERITY] [int] NULL,
	[DETAIL] [ntext] NULL,
	[SOURCE] [nvarchar](256) NULL,
	[LOG] [nvarchar](256) NULL,
	[LOG_FILE_PATH] [nvarchar](512) NULL,
	[SAVE_RAW] [bit] NULL,
	[ESCAPE_NEWLINE] [bit] NULL,
	[CUSTOMFORMAT] [ntext] NULL,
	[ACCOUNT] [nvarchar](256) NULL,
	[SERVER] [nvarchar](256) NULL,
	[NETWORK_MESSAGE] [ntext] NULL,
	[MESSAGE_TIMEOUT] [int] NULL,
	[PSSCRIPT] [ntext] NULL,
	[PS_SCRIPT_TIMEOUT] [int] NULL,
	[USE_PS_REMOTING] [bit] NULL,
	[PS_PRE_SCRIPT] [nvarchar](256) NULL,
	[REBOOT_MESSAGE] [ntext] NULL,
	[FORCED_REBOOT] [bit] NULL,
	[REBOOT_AFTER_SHUTDOWN] [bit] NULL,
	[REBOOT_TIMEOUT] [int] NULL,
	[OPERATION] [int] NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[PHONE_NUMBER] [nvarchar](256) NULL,
	[SMS_SUBJECT] [nvarchar](256) NULL,
	[SMS_MESSAGE] [ntext] NULL,
	[SMS_REPLACE_ESCALATION_RECIPIENTS] [bit] NULL,
	[IS_WHATAPP] [bit] NULL,
	[TRAP_MESSAGE] [ntext] NULL,
	[SNMP_MANAGER_IP] [nvarchar](256) NULL,
	[SNMP_VERSION] [int] NULL,
	[CUSTOM_ENTERPRISE_OID] [nvarchar](256) NULL,
	[ENTERPRISE_SPECIFIC] [int] NULL,
	[COMMUNITY] [nvarchar](256) NULL,
	[SNMP_USER] [nvarchar](256) NULL,
	[AUTH_PASSWORD] [nvarchar](256) NULL,
	[ENCRYPT_PASSWORD] [nvarchar](256) NULL,
	[AUTH_PROTOCOL] [int] NULL,
	[ENCRYPT_ALGORITHM] [int] NULL,
	[SQL_QUERY] [ntext] NULL,
	[USE_AS_STORED_PROCEDURE] [bit] NULL,
	[SQL_SERVER] [nvarchar](256) NULL,
	[SQL_DATABASE] [nvarchar](256) NULL,
	[SQL_LOGON] [nvarchar](256) NULL,
	[SQL_PASSWORD] [nvarchar](256) NULL,
	[TRUSTSERVERCERTIFICATE] [bit] NULL,
	[ENCRYPT] [bit] NULL,
	[USER_ACCESS_TOKEN] [nvarchar](256) NULL,
	[USER_ACCESS_SECRET] [nvarchar](256) NULL,
	[CONSUMER_KEY] [nvarchar](256) NULL,
	[CONSUMER_SECRET] [nvarchar](256) NULL,
	[TW_TEXT] [ntext] NULL,
	[SHELL_SCRIPT] [ntext] NULL,
	[SCRIPT_TIMEOUT] [int] NULL,
	[CATEGORY] [int] NULL,
	[VBSCRIPT] [ntext] NULL,
	[WMI_SCRIPT_TIMEOUT] [int] NULL
)
",
             @"
CREATE UNIQUE INDEX [IX_NAME_1FF87DC3-53BB-4F6F-B5B9-1A7013430DC1] ON [VALNEVO_AAM_ALERT] ([NAME] ASC)
"
             }.ToArray();
    }
  }

  #endregion

  #region EventConsole

  /// <summary>
  /// Root of the event tree. Keyword and instance rows point at its UUID, so deleting one console
  /// row also removes those children and, through the instances, their memo and escalation rows,
  /// provided the database enforces foreign keys.
  /// </summary>
  public class PrepareEventConsoleTable : PrepareSqlTables
  {
    /// <summary>
    /// This table name is the target of the REFERENCES clauses in the keyword and instance scripts,
    /// so renaming it here requires the same change there.
    /// </summary>
    public PrepareEventConsoleTable(string connectionString):base(connectionString, null, "VALNEVO_AAM_CONSOLE")
    {
    }

    /// <summary>
    /// Yields "EventConsoleTable".
    /// </summary>
    public override string GetSchemaCheckObjectName()
    {
      return typeof(AAM_DATA.Models.EventConsoleTable).Name;
    }

    /// <summary>
    /// The index on MACHINE then RULE is not unique, so many rows may share one machine and rule
    /// pair. A filter on MACHINE alone, or on MACHINE and RULE together, can use it as a prefix. A
    /// filter on RULE alone cannot.
    /// </summary>
    protected override string[] GetCreationScript()
    {
      return new List<string>
             {
             @"
CREATE TABLE [VALNEVO_AAM_CONSOLE](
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
	[RELATOR] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[TZ] [nvarchar](256) NULL,
	[NO_DST] [bit] NOT NULL,
	[TZ_UTC_DIFF] [int] NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[RULE_DESCRIPTION] [ntext] NULL,
	[PORT] [nvarchar](256) NULL,
	[SERVICE] [nvarchar](256) NULL,
	[FIRE_INDIVIDUAL] [bit] NOT NULL,
	[KEYWORD] [nvarchar](256) NULL,
	[APP_NAME] [nvarchar](256) NULL,
	[LATEST_ALERT_TIME_UTC] [datetime] NOT NULL,
	[LATEST_RECORD_TIME_UTC] [datetime] NOT NULL,
	[LATEST_ALERT_FIRE_TIME_UTC] [datetime] NULL,
	[LATEST_STATUS_CHANGE_TIME_UTC] [datetime] NOT NULL,
	[LATEST_ISSUE_TIME_UTC] [datetime] NOT NULL,
	[PRIORITY] [int] NOT NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[SHORT_DESCRIPTION] [ntext] NULL,
	[LONG_DESCRIPTION] [ntext] NULL,
	[SEVERITY] [int] NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[STATUS] [int] NOT NULL,
	[RESET_OCCUR_WHEN_ANSWER] [bit] NOT NULL,
	[ANSWER_TIME_UTC] [datetime] NULL,
	[MAINTENANCE_UNTIL_TIME_UTC] [datetime] NULL,
	[URL] [ntext] NULL,
	[RUNBOOK] [ntext] NULL,
	[AGSCHEDULETIMEZONE] [nvarchar](256) NULL,
	[AGMONITORINGGROUP] [nvarchar](256) NULL,
	[SCHEDULER] [nvarchar](256) NULL,
	[EXECUTOR] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[PENDING_INSTANCE_COUNT] [int] NOT NULL,
	[REMEDY_ENTRY_ID] [nvarchar](256) NULL,
	[TEAMS_MESSAGE_ID] [nvarchar](256) NULL,
	[TEAM_ID] [nvarchar](256) NULL,
	[CHANNEL_ID] [nvarchar](256) NULL,
	[TEAMS_REPLY_URL] [ntext] NULL,
	[SERVICENOW_ENTRY_ID] [nvarchar](256) NULL,
	[SERVICENOW_INCIDENT_NUMBER] [nvarchar](256) NULL,
	[SERVICENOW_EXTRA] [ntext] NULL,
	[OPSGENIE_ENTRY_ID] [nvarchar](256) NULL,
	[OPSGENIE_ENTRY_ALIAS] [nvarchar](256) NULL,
	[OPSGENIE_EXTRA] [ntext] NULL,
	[SERVICEMANAGER_ENTRY_ID] [nvarchar](256) NULL
)
",
             @"
CREATE INDEX [IX_RULE_04A18490-EFEF-4D75-BFFE-7135D99B6C8E] ON [VALNEVO_AAM_CONSOLE] ([MACHINE] ASC, [RULE] ASC)
"
             }.ToArray();
    }
  }

  #endregion

  #region EventKeyword

  /// <summary>
  /// Child of the console table: each row names its console row through MOTHER_UUID and holds a
  /// KEYWORD with a RESOLVED flag.
  /// </summary>
  public class PrepareEventKeywordTable : PrepareSqlTables
  {
    public PrepareEventKeywordTable(string connectionString):base(connectionString, null, "VALNEVO_AAM_CONSOLE_KEYWORD")
    {
    }

    /// <summary>
    /// Yields "EventKeywordTable".
    /// </summary>
    public override string GetSchemaCheckObjectName()
    {
      return typeof(AAM_DATA.Models.EventKeywordTable).Name;
    }

    /// <summary>
    /// When foreign keys are enforced, MOTHER_UUID must match an existing console UUID, and ON
    /// DELETE CASCADE drops the keyword rows along with their parent. The MOTHER_UUID index lets
    /// both lookups by parent and those cascades find the children of one parent without scanning
    /// the whole table.
    /// </summary>
    protected override string[] GetCreationScript()
    {
      return new List<string>
             {
             @"
CREATE TABLE [VALNEVO_AAM_CONSOLE_KEYWORD](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[KEYWORD] [nvarchar](256) NULL,
	[RESOLVED] [bit] NOT NULL,

	CONSTRAINT [FK_AAM_EVENTKEYWORD_EVENTCONSOLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE] ([UUID])
	ON DELETE CASCADE
)
",
             @"
CREATE INDEX [MOTHER_UUID_4FC29F7A-EB70-4873-8DE8-B31E4F488538] ON [VALNEVO_AAM_CONSOLE_KEYWORD] ([MOTHER_UUID] ASC)
"
             }.ToArray();
    }
  }

  #endregion
  
  #region EventInstance

  /// <summary>
  /// Middle level of the tree: a child of the console table and itself the parent of the EAP memo,
  /// alert memo and three escalation tables.
  /// </summary>
  public class PrepareEventInstanceTable : PrepareSqlTables
  {
    public PrepareEventInstanceTable(string connectionString):base(connectionString, null, "VALNEVO_AAM_CONSOLE_INSTANCE")
    {
    }

    /// <summary>
    /// Yields "EventInstanceTable".
    /// </summary>
    public override string GetSchemaCheckObjectName()
    {
      return typeof(AAM_DATA.Models.EventInstanceTable).Name;
    }

    /// <summary>
    /// Cascades chain through this table. For example, deleting one console row that has 2
    /// instances, each with 3 alert memos and 1 escalation user, removes 2 instance rows, 6 memo
    /// rows and 2 user rows in two cascade steps, when foreign keys are enforced. HANDLED and
    /// PRIORITY are NOT NULL, so every insert must supply them.
    /// </summary>
    protected override string[] GetCreationScript()
    {
      return new List<string>
             {
             @"
CREATE TABLE [VALNEVO_AAM_CONSOLE_INSTANCE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[SCHEDULER] [ntext] NULL,
	[ENGINE] [ntext] NULL,
	[PRIORITY] [int] NOT NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[ALERT_TIME_UTC] [datetime] NOT NULL,
	[RECORD_TIME_UTC] [datetime] NOT NULL,
	[SHORT_DESCRIPTION] [ntext] NULL,
	[LONG_DESCRIPTION] [ntext] NULL,
	[SEVERITY] [int] NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[CORRELATION] [ntext] NULL,
	[DATASTORE] [nvarchar](256) NULL,
	[ROOT_CAUSE] [ntext] NULL,
	[DEFAULT_EMAIL] [nvarchar](256) NULL,
	[DEFAULT_SMS] [nvarchar](256) NULL,
	[ALERT_FIRE_TIME_UTC] [datetime] NULL,
	[HANDLED] [bit] NOT NULL,
	[ATTACHMENT_FILE_NAME] [nvarchar](256) NULL,
	[ATTACHMENT_FILE_CONTENT] [ntext] NULL,
	[REQUEST_SERVER] [nvarchar](256) NULL,
	[REQUEST_ACCOUNT] [nvarchar](256) NULL,
	[REMEDY_ENTRY_ID] [nvarchar](256) NULL,
	[TEAMS_MESSAGE_ID] [nvarchar](256) NULL,
	[TEAM_ID] [nvarchar](256) NULL,
	[CHANNEL_ID] [nvarchar](256) NULL,
	[TEAMS_REPLY_URL] [ntext] NULL,
	[SERVICENOW_ENTRY_ID] [nvarchar](256) NULL,
	[SERVICENOW_INCIDENT_NUMBER] [nvarchar](256) NULL,
	[SERVICENOW_ASSIGNMENT_GROUP_ID] [nvarchar](256) NULL,
	[SERVICENOW_CALLER_ID] [nvarchar](256) NULL,
	[OPSGENIE_ENTRY_ID] [nvarchar](256) NULL,
	[OPSGENIE_ENTRY_ALIAS] [nvarchar](256) NULL,
	[SERVICEMANAGER_ENTRY_ID] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_EVENTINSTANCE_EVENTCONSOLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE] ([UUID])
	ON DELETE CASCADE
)
",
             @"
CREATE INDEX [MOTHER_UUID_1D8D7098-AECB-4168-84F2-74C7459CEB40] ON [VALNEVO_AAM_CONSOLE_INSTANCE] ([MOTHER_UUID] ASC)
"
             }.ToArray();
    }
  }

  #endregion

  #region EventEAPMemo

  /// <summary>
  /// Child of the instance table rather than the console table, so its rows hang one level lower
  /// and are reached from a console row only through an instance.
  /// </summary>
  public class PrepareEventEAPMemoTable : PrepareSqlTables
  {
    public PrepareEventEAPMemoTable(string connectionString):base(connectionString, null, "VALNEVO_AAM_CONSOLE_EAP_MEMO")
    {
    }

    /// <summary>
    /// Yields "EventEAPMemoTable".
    /// </summary>
    public override string GetSchemaCheckObjectName()
    {
      return typeof(AAM_DATA.Models.EventEAPMemoTable).Name;
    }

    /// <summary>
    /// The foreign key targets the instance UUID, so inserting a memo needs its instance row to
    /// exist first when enforcement is on. The MOTHER_UUID index serves lookups of all memos for
    /// one instance. SLA is the only required column besides the keys.
    /// </summary>
    protected override string[] GetCreationScript()
    {
      return new List<string>
             {
             @"
CREATE TABLE [VALNEVO_AAM_CONSOLE_EAP_MEMO](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[MACHINE] [nvarchar](256) NULL,
	[SLA] [bit] NOT NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[KEYWORDS] [ntext] NULL,
	[APP_NAME] [nvarchar](256) NULL,
	[SHORT_DESCRIPTION] [ntext] NULL,
	[LONG_DESCRIPTION] [ntext] NULL,
	[SEVERITY] [int] NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_EVENTEAPMEMO_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
	ON DELETE CASCADE
)
",
             @"
CREATE INDEX [MOTHER_UUID_5D1C3549-EC39-4E1B-8F0E-87F0A2503D3C] ON [VALNEVO_AAM_CONSOLE_EAP_MEMO] ([MOTHER_UUID] ASC)
"        
             }.ToArray();
    }
  }

  #endregion
  
  #region EventAlertMemo

  /// <summary>
  /// Child of the instance table that holds one memo per alert, with submit and fire times and
  /// status flags.
  /// </summary>
  public class PrepareEventAlertMemoTable : PrepareSqlTables
  {
    public PrepareEventAlertMemoTable(string connectionString):base(connectionString, null, "VALNEVO_AAM_CONSOLE_ALERT_MEMO")
    {
    }

    /// <summary>
    /// Yields "EventAlertMemoTable".
    /// </summary>
    public override string GetSchemaCheckObjectName()
    {
      return typeof(AAM_DATA.Models.EventAlertMemoTable).Name;
    }

    /// <summary>
    /// ALERT_SUBMIT_TIME_UTC, STATUS, ESCALATION and RESOLVED are NOT NULL, while
    /// ALERT_FIRE_TIME_UTC may stay NULL, so a row can be stored before any fire time is known. The
    /// cascade and index follow the same MOTHER_UUID pattern as the other instance children.
    /// </summary>
    protected override string[] GetCreationScript()
    {
      return new List<string>
             {
             @"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ALERT_MEMO](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NULL,
	[ALERT_SUBMIT_TIME_UTC] [datetime] NOT NULL,
	[ALERT_FIRE_TIME_UTC] [datetime] NULL,
	[STATUS] [int] NOT NULL,
	[ESCALATION] [bit] NOT NULL,
	[RESOLVED] [bit] NOT NULL,
	[MEMO] [ntext] NULL,

	CONSTRAINT [FK_AAM_EVENTALERTMEMO_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
	ON DELETE CASCADE
)
",
             @"
CREATE INDEX [MOTHER_UUID_FE1AF4A2-14A9-4ECE-9528-5518E45078EB] ON [VALNEVO_AAM_CONSOLE_ALERT_MEMO] ([MOTHER_UUID] ASC)
"           
             }.ToArray();
    }
  }

  #endregion
  
  #region EscalationEnvironment

  /// <summary>
  /// Child of the instance table holding KEY and VALUE string pairs, any number per instance, since
  /// nothing in the script makes a key unique within one parent.
  /// </summary>
  public class PrepareEscalationEnvironmentTable : PrepareSqlTables
  {
    public PrepareEscalationEnvironmentTable(string connectionString):base(connectionString, null, "VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT")
    {
    }

    /// <summary>
    /// Yields "EscalationEnvironmentTable".
    /// </summary>
    public override string GetSchemaCheckObjectName()
    {
      return typeof(AAM_DATA.Models.EscalationEnvironmentTable).Name;
    }

    /// <summary>
    /// KEY and VALUE are kept in square brackets because KEY is an SQL keyword; brackets make both
    /// plain column names, so queries written against this table need the same quoting.
    /// </summary>
    protected override string[] GetCreationScript()
    {
      return new List<string>
             {
             @"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[KEY] [nvarchar](256) NULL,
	[VALUE] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_ESCALATIONENVIRONMENT_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
	ON DELETE CASCADE
)
",
             @"
CREATE INDEX [MOTHER_UUID_61F0B682-2EC1-49D0-8FF7-7FC413F755E3] ON [VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT] ([MOTHER_UUID] ASC)
"
             }.ToArray();
    }
  }

  #endregion
  
  #region EscalationUser

  /// <summary>
  /// Child of the instance table listing users with an integer TYPE, any number per instance.
  /// </summary>
  public class PrepareEscalationUserTable : PrepareSqlTables
  {
    public PrepareEscalationUserTable(string connectionString):base(connectionString, null, "VALNEVO_AAM_CONSOLE_ESCALATION_USER")
    {
    }

    /// <summary>
    /// Yields "EscalationUserTable".
    /// </summary>
    public override string GetSchemaCheckObjectName()
    {
      return typeof(AAM_DATA.Models.EscalationUserTable).Name;
    }

    /// <summary>
    /// USER is bracketed because it is an SQL keyword; unquoted in a query, it may be read as that
    /// keyword and not as this column. TYPE is NOT NULL while USER may be NULL.
    /// </summary>
    protected override string[] GetCreationScript()
    {
      return new List<string>
             {
             @"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ESCALATION_USER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TYPE] [int] NOT NULL,
	[USER] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_ESCALATIONUSER_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
	ON DELETE CASCADE
)
",
             @"
CREATE INDEX [MOTHER_UUID_468EE50F-5F02-49FD-97D1-89DA8C67234E] ON [VALNEVO_AAM_CONSOLE_ESCALATION_USER] ([MOTHER_UUID] ASC)
"
             }.ToArray();
    }
  }

  #endregion
  
  #region EscalationAlert

  /// <summary>
  /// Child of the instance table holding a scheduled alert per row, with a required next fire time
  /// and optional time-range and repeat settings.
  /// </summary>
  public class PrepareEscalationAlertTable : PrepareSqlTables
  {
    public PrepareEscalationAlertTable(string connectionString):base(connectionString, null, "VALNEVO_AAM_CONSOLE_ESCALATION_ALERT")
    {
    }

    /// <summary>
    /// Yields "EscalationAlertTable".
    /// </summary>
    public override string GetSchemaCheckObjectName()
    {
      return typeof(AAM_DATA.Models.EscalationAlertTable).Name;
    }

    /// <summary>
    /// NEXT_FIRE_TIME_UTC, USE_UTC and FIRE_LATER are NOT NULL, so every insert must set them.
    /// WITHIN_TIME_RANGE, START_TIME, END_TIME, CALENDAR and REPEATMINUTES may be left NULL.
    /// Deleting the parent instance removes these rows through the cascade when foreign keys are
    /// enforced.
    /// </summary>
    protected override string[] GetCreationScript()
    {
      return new List<string>
             {
             @"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ESCALATION_ALERT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NEXT_FIRE_TIME_UTC] [datetime] NOT NULL,
	[ALERTNAME] [nvarchar](256) NULL,
	[PARAMETER_1] [nvarchar](256) NULL,
	[PARAMETER_2] [nvarchar](256) NULL,
	[WITHIN_TIME_RANGE] [bit] NULL,
	[START_TIME] [datetime] NULL,
	[END_TIME] [datetime] NULL,
	[USE_UTC] [bit] NOT NULL,
	[FIRE_LATER] [bit] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[REPEATMINUTES] [int] NULL,

	CONSTRAINT [FK_AAM_ESCALATIONALERT_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
	ON DELETE CASCADE
)
",
             @"
CREATE INDEX [MOTHER_UUID_7952D678-F7F6-4031-9625-4A458733AFC3] ON [VALNEVO_AAM_CONSOLE_ESCALATION_ALERT] ([MOTHER_UUID] ASC)
"
             }.ToArray();
    }
  }

  #endregion
}
