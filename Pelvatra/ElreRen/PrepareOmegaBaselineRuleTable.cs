/*
 * Declares the schema of a baseline rule table and four child tables as T-SQL creation scripts,
 * one Prepare class per table. Each class hands its connection string and table name to the
 * PrepareSqlTables base, names an Entity model class for the schema check, and returns its script
 * as an array of separate statements: the CREATE TABLE first, then one index. Every child table
 * points at VALNEVO_OMEGA_BASELINE_RULE through MOTHER_UUID with ON DELETE CASCADE. The rule table
 * must therefore exist before any child script runs, and deleting a rule removes all of its child
 * rows with it.
 */
using System.Collections.Generic;
using ElreRen.Common;
using PelvatraOmega_DATA.Models;

namespace ElreRen.ADO
{
    /// <summary>
    /// The rule definitions of every baseline rule kind, told apart by DISCRIMINATOR. NAME is unique
    /// across all kinds.
    /// </summary>
    public class PrepareOmegaBaselineRuleTable : PrepareSqlTables
    {
        /// <summary>
        /// The base receives null as its second argument and the table name as its third; that name
        /// has to stay equal to the one written in both statements of the script below.
        /// </summary>
        public PrepareOmegaBaselineRuleTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE")
        {
        }

        /// <summary>
        /// typeof(...).Name yields the CLR class name OmegaBaselineRuleTable, not the SQL table
        /// name, so renaming that model class changes what this returns while the table keeps its
        /// name.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaBaselineRuleTable).Name;
        }

        /// <summary>
        /// Only UUID, the two UTC times, DISCRIMINATOR, NAME and BUNDLED are NOT NULL; every other
        /// column is nullable, so a row of one rule kind can leave the settings of all other kinds
        /// empty. BUNDLED defaults to 0, so an insert that omits it still succeeds and stores
        /// false. ROWVERSION is a timestamp column that SQL Server sets itself on every insert and
        /// update, so writes must not supply it. The unique index makes a second rule with an
        /// already used NAME fail with a duplicate key error, whatever its DISCRIMINATOR.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // The entries are two separate statements instead of one batch, and their order
            // matters: the index refers to the table that the first entry creates. A GO separator
            // cannot be used inside a single command string, which is why the statements are kept
            // apart.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NULL,
	[DISCRIMINATOR] [nvarchar](128) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [ntext] NULL,
	[CONSOLE_COMMENT] [ntext] NULL,
	[CHECK_OCCURRENCE] [bit] NULL,
	[OCCURRENCE] [int] NULL,
	[RETRY_WAIT] [int] NULL,
	[SAVE_RESPONSE_TIME] [bit] NULL,
	[TIMEOUT] [int] NULL,
	[USE_SNMP] [bit] NULL,
	[FINA] [bit] NULL,
	[LOGIC_AND] [bit] NULL,
	[REG_LOC_1] [int] NULL,
	[REG_PATH_1] [nvarchar](256) NULL,
	[REG_TYPE_1] [int] NULL,
	[REG_COMPARE_1] [int] NULL,
	[REG_NUMERIC_VALUE_1_1] [int] NULL,
	[REG_NUMERIC_VALUE_1_2] [int] NULL,
	[REG_STRING_VALUE_1] [nvarchar](256) NULL,
	[MATCH_CASE_1] [bit] NULL,
	[MATCH_WHOLE_WORD_1] [bit] NULL,
	[REG_LOC_2] [int] NULL,
	[REG_PATH_2] [nvarchar](256) NULL,
	[REG_TYPE_2] [int] NULL,
	[REG_COMPARE_2] [int] NULL,
	[REG_NUMERIC_VALUE_2_1] [int] NULL,
	[REG_NUMERIC_VALUE_2_2] [int] NULL,
	[REG_STRING_VALUE_2] [nvarchar](256) NULL,
	[MATCH_CASE_2] [bit] NULL,
	[MATCH_WHOLE_WORD_2] [bit] NULL,
	[DOOR_OPEN] [bit] NULL,
	[INCLUDE_PAUSED_JOBS] [bit] NULL,
	[JOB_BLOCKED] [bit] NULL,
	[NO_TONER] [bit] NULL,
	[OFFLINE] [bit] NULL,
	[OUT_OF_MEMORY] [bit] NULL,
	[OUT_OF_PAPER] [bit] NULL,
	[OUTPUT_BIN_FULL] [bit] NULL,
	[PAPER_JAM] [bit] NULL,
	[PAPER_PROBLEM] [bit] NULL,
	[PRINTER_ERROR] [bit] NULL,
	[QUEUE_LENGTH] [int] NULL,
	[QUEUE_MINUTE] [int] NULL,
	[STATUS_NOT_AVAILABLE] [bit] NULL,
	[ABNORMAL_JOB_QUEUE] [nvarchar](256) NULL,
	[ABNORMAL_JOB_QUEUE_CONDITION] [int] NULL,
	[ABNORMAL_JOB_QUEUE_MATCH_CASE] [bit] NULL,
	[ABNORMAL_JOB_QUEUE_MATCH_WHOLE_WORD] [bit] NULL,
	[ACTIVE_TCP_STACK] [nvarchar](256) NULL,
	[ACTIVE_TCP_STACK_CONDITION] [int] NULL,
	[ACTIVE_TCP_STACK_MATCH_CASE] [bit] NULL,
	[ACTIVE_TCP_STACK_MATCH_WHOLE_WORD] [bit] NULL,
	[JOB_QUEUE] [nvarchar](256) NULL,
	[JOB_QUEUE_CONDITION] [int] NULL,
	[JOB_QUEUE_MATCH_CASE] [bit] NULL,
	[JOB_QUEUE_MATCH_WHOLE_WORD] [bit] NULL,
	[OUTPUT_QUEUE] [nvarchar](256) NULL,
	[OUTPUT_QUEUE_CONDITION] [int] NULL,
	[OUTPUT_QUEUE_MATCH_CASE] [bit] NULL,
	[OUTPUT_QUEUE_MATCH_WHOLE_WORD] [bit] NULL,
	[SUBSYSTEM] [nvarchar](256) NULL,
	[SUBSYSTEM_CONDITION] [int] NULL,
	[SUBSYSTEM_MATCH_CASE] [bit] NULL,
	[SUBSYSTEM_MATCH_WHOLE_WORD] [bit] NULL,
	[ACTIVE_JOB_CONDITION] [int] NULL,
	[ACTIVE_JOB_MATCH_CASE] [bit] NULL,
	[ACTIVE_JOB_MATCH_WHOLE_WORD] [bit] NULL,
	[ACTIVE_JOB_NAME] [nvarchar](256) NULL,
	[ACTIVE_JOB_TYPE] [int] NULL,
	[CONFIG] [nvarchar](256) NULL,
	[CONFIG_CONDITION] [int] NULL,
	[CONFIG_IS_NOT] [bit] NULL,
	[CONFIG_MATCH_CASE] [bit] NULL,
	[CONFIG_MATCH_WHOLE_WORD] [bit] NULL,
	[CONFIG_TYPE] [int] NULL,
	[CONFIG_VALUE] [ntext] NULL,
	[FIRE_INDIVIDUAL] [bit] NULL,
	[JOB_CPU] [int] NULL,
	[MAX_JOB_COUNT] [int] NULL,
	[ACCEPTABLE_OPERATION] [int] NULL,
	[APPROACHING_LIMIT] [int] NULL,
	[AT_LIMIT] [int] NULL,
	[COMPARE] [int] NULL,
	[COUNTER_NAME] [nvarchar](256) NULL,
	[EXCEED_LIMIT] [int] NULL,
	[INSTANCE_CONDITION] [int] NULL,
	[INSTANCE_MATCH_CASE] [bit] NULL,
	[INSTANCE_MATCH_WHOLE_WORD] [bit] NULL,
	[INSTANCE_NAME] [nvarchar](256) NULL,
	[MAJOR_OVERLOAD] [int] NULL,
	[RULE_OPTION] [int] NULL,
	[SAVE_PRD_ONLY] [bit] NULL,
	[SCALE] [int] NULL,
	[VALUE_1] [int] NULL,
	[VALUE_2] [int] NULL,
	[SSLMODE] [int] NULL,
	[EXPIRED] [bit] NULL,
	[EXPIRING] [int] NULL,
	[PORT] [int] NULL,
	[SERVICE] [nvarchar](256) NULL,
	[UNTRUSTED] [bit] NULL,
	[API_RETRY] [int] NULL,
	[API_TIMEOUT] [int] NULL,
	[DOUBLE_CHECK] [bit] NULL,
	[EXIST_FILE_PATH] [ntext] NULL,
	[FINAL_METHOD] [int] NULL,
	[FINAL_UNC_PATH] [ntext] NULL,
	[IGNORE_ERROR_CODES] [ntext] NULL,
	[OPTION] [int] NULL,
	[PING_BLAST_BUFFER_SIZE] [int] NULL,
	[PING_BLAST_COUNT] [int] NULL,
	[PING_BLAST_LATENCY] [int] NULL,
	[PING_BLAST_LOSS] [int] NULL,
	[PING_BLAST_TTL] [int] NULL,
	[PING_FIRST] [bit] NULL,
	[QUERY_HARDWARE] [bit] NULL,
	[QUERY_HARDWARE_HOURS] [int] NULL,
	[RPC_PACKET_PRIVACY] [bit] NULL,
	[SSL] [bit] NULL,
	[TCP_PORT] [int] NULL,
	[ACTION] [int] NULL,
	[AUTO_NAME_PATTERN] [nvarchar](256) NULL,
	[AUTO_NAME_USE_REGEXP] [bit] NULL,
	[CHECK_AUTO_START] [bit] NULL,
	[CONTINUE_PENDING] [bit] NULL,
	[FIRE_EVEN_CORRECTED] [bit] NULL,
	[IGNORE_DELAY_START] [bit] NULL,
	[IGNORE_DISABLED] [bit] NULL,
	[INSTALLED] [bit] NULL,
	[METHOD] [int] NULL,
	[NOT_INSTALLED] [bit] NULL,
	[PAUSE_PENDING] [bit] NULL,
	[PAUSED] [bit] NULL,
	[RUNNING] [bit] NULL,
	[STALLED] [bit] NULL,
	[START_PENDING] [bit] NULL,
	[STOP_PENDING] [bit] NULL,
	[STOPPED] [bit] NULL,
	[OP] [int] NULL,
	[CONDITION] [int] NULL,
	[MATCH_CASE] [bit] NULL,
	[MATCH_WHOLE_WORD] [bit] NULL,
	[OBJECT_NAME] [ntext] NULL,
	[VALUE] [ntext] NULL,
	[JOB_NAME] [nvarchar](256) NULL,
	[MESSAGE_ID] [nvarchar](256) NULL,
	[PAST] [int] NULL,
	[PAST_UNIT] [int] NULL,
	[QUEUE_NAME] [nvarchar](256) NULL,
	[SEVERITY_COMPARE] [int] NULL,
	[SEVERITY_VALUE_1] [int] NULL,
	[SEVERITY_VALUE_2] [int] NULL,
	[KB] [nvarchar](256) NULL,
	[IGNORE_DRIVER] [bit] NULL,
	[IGNORE_OLDER_THAN_DAYS] [int] NULL,
	[INCLUDE_NON_MSI] [bit] NULL,
	[KB_COMPARE] [int] NULL,
	[PS_REMOTING] [bit] NULL,
	[REPOSITORY] [nvarchar](256) NULL,
	[CONNECT] [int] NULL,
	[ENDPOINT] [nvarchar](256) NULL,
	[ERRCODE_1] [int] NULL,
	[ERRCODE_2] [int] NULL,
	[ERRCODE_COMPARE] [int] NULL,
	[CHANGED_MINUTES] [int] NULL,
	[CONTAINER] [ntext] NULL,
	[DIR_TRAVERSE] [bit] NULL,
	[IGNORE_HIDDEN] [bit] NULL,
	[LATEST_ONLY] [bit] NULL,
	[OBJECT_IS_FOLDER] [bit] NULL,
	[OBJECT_NAME_USE_REGEX] [bit] NULL,
	[OBJECT_TIME_COMPARE] [int] NULL,
	[OBJECT_TIME_DAYS] [int] NULL,
	[OBJECT_TIME_HOURS] [int] NULL,
	[OBJECT_TIME_MINUTES] [int] NULL,
	[OR_TEST_OBJECT_CHANGED] [bit] NULL,
	[SAVE_SINCE_CREATE_TIME] [bit] NULL,
	[SAVE_SLA] [bit] NULL,
	[SIZE_COMPARE] [int] NULL,
	[SIZE_UNIT] [int] NULL,
	[SIZE_VALUE_1] [int] NULL,
	[SIZE_VALUE_2] [int] NULL,
	[SUBFOLDER] [ntext] NULL,
	[SUBFOLDER_MATCH_ONE] [bit] NULL,
	[SUBFOLDER_USE_REGEX] [bit] NULL,
	[TEST_CHANGED_USE_CONTENT] [bit] NULL,
	[TEST_EXIST] [bit] NULL,
	[TEST_OBJECT_CHANGED] [bit] NULL,
	[TEST_OBJECT_SIZE] [bit] NULL,
	[TEST_OBJECT_TIME] [bit] NULL,
	[USE_UTC] [bit] NULL,
	[USE_YESTERDAY] [bit] NULL,
	[ADVANCED_FILTER] [ntext] NULL,
	[COMMAND] [ntext] NULL,
	[EXCLUDE] [bit] NULL,
	[EXITCODE] [int] NULL,
	[GROUP] [int] NULL,
	[GROUP_COMPARE] [int] NULL,
	[GROUP_VALUE_1] [int] NULL,
	[GROUP_VALUE_2] [int] NULL,
	[PARAMETERS] [ntext] NULL,
	[PERF_VALUE] [bit] NULL,
	[SCRIPT] [ntext] NULL,
	[USE_PS_REMOTING] [bit] NULL,
	[BUNDLED] [bit] NOT NULL DEFAULT 0,
	[ROWVERSION] [timestamp] NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME_9960D49C-0A44-48A1-BD88-76296105D529] ON [VALNEVO_OMEGA_BASELINE_RULE] ([NAME] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// One row of a list of a Down rule; MOTHER_UUID is its rule.
    /// </summary>
    public class PrepareOmegaRuleDownScriptTable : PrepareSqlTables
    {
        /// <summary>
        /// Same base arguments as the rule table: null, then the child table name that the script
        /// below also uses.
        /// </summary>
        public PrepareOmegaRuleDownScriptTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT")
        {
        }

        /// <summary>
        /// Returns the model class name OmegaRuleDownScriptTable, which differs from the SQL table
        /// name passed to the base.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleDownScriptTable).Name;
        }

        /// <summary>
        /// RANK is required and places each row within its rule, but no constraint makes it unique
        /// per MOTHER_UUID, so two rows of one rule may share a rank. Inserting a row whose
        /// MOTHER_UUID matches no rule fails the foreign key. The non-unique index on MOTHER_UUID
        /// lets reading a rule's rows, and the cascaded delete, find them without scanning the
        /// whole table.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[SEND] [ntext] NULL,
	[KEYWORDS] [ntext] NULL,
	[MATCH_CASE] [bit] NULL,
	[USE_REGEXP] [bit] NULL,
	[END_WITH_NEWLINE] [bit] NULL,

	CONSTRAINT [FK_VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_C98B57B9-F495-446E-A665-674A1ACCE8EE] ON [VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// One row of a list of a Down rule; MOTHER_UUID is its rule.
    /// </summary>
    public class PrepareOmegaRuleDownCascadeLogicTable : PrepareSqlTables
    {
        /// <summary>
        /// Passes the cascade logic table name to the base; it matches the name used in the script
        /// and in the foreign key and index names below.
        /// </summary>
        public PrepareOmegaRuleDownCascadeLogicTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADE_LOGIC")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleDownCascadeLogicTable).Name;
        }

        /// <summary>
        /// Has the same parent link, cascade delete and required RANK as the script table. OPTION,
        /// PARAMETERS, SUCCESS and FAILURE may all be null, so a row may hold nothing but its rule
        /// and its rank.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADE_LOGIC](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[OPTION] [int] NULL,
	[PARAMETERS] [ntext] NULL,
	[SUCCESS] [int] NULL,
	[FAILURE] [int] NULL,

	CONSTRAINT [FK_VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADE_LOGIC_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_0AECD4D9-FF4D-4211-A72C-976F78A8AA00] ON [VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADE_LOGIC] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// One row of a list of a Service rule; MOTHER_UUID is its rule.
    /// </summary>
    public class PrepareOmegaRuleOneServiceTable : PrepareSqlTables
    {
        /// <summary>
        /// Passes the one service table name to the base with the same null second argument as the
        /// other Prepare classes here.
        /// </summary>
        public PrepareOmegaRuleOneServiceTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleOneServiceTable).Name;
        }

        /// <summary>
        /// Unlike the script and cascade logic tables, this table has no RANK, so the rows of one
        /// rule have no stored order. DISPLAY_NAME and SERVICE_NAME are both nullable and nothing
        /// makes them unique, so one rule may list the same service twice.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NULL,
	[USE_MACRO] [bit] NULL,

	CONSTRAINT [FK_VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_660A7E6F-BCDF-48A0-8175-C989FB042A3B] ON [VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// One row of a list of a Proc rule; MOTHER_UUID is its rule.
    /// </summary>
    public class PrepareOmegaRuleOneProcTable : PrepareSqlTables
    {
        /// <summary>
        /// Passes the one proc table name to the base; the model class named for the schema check
        /// is OmegaRuleOneProcTable.
        /// </summary>
        public PrepareOmegaRuleOneProcTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_ONE_PROC")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleOneProcTable).Name;
        }

        /// <summary>
        /// Has the same shape as the service table: a parent link with cascade delete and no RANK.
        /// NAME here is nullable and not indexed, so, unlike NAME in the rule table, it may repeat
        /// or be empty within and across rules.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_ONE_PROC](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[PARAMETER] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NULL,
	[USE_MACRO] [bit] NULL,

	CONSTRAINT [FK_VALNEVO_OMEGA_BASELINE_RULE_ONE_PROC_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_1B279CFA-AD76-4894-A823-05A518189F33] ON [VALNEVO_OMEGA_BASELINE_RULE_ONE_PROC] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
