/*
 * Defines the schema for a group of tables, one class per table, each a PrepareSqlTables subclass
 * that passes the base a connection string, null and a fixed table name. Each class reports a
 * schema-check name taken from a model type in PelvatraOmega_DATA.Models. Each also supplies an
 * ordered array of DDL strings: one CREATE TABLE, then the indexes on that table. Three tables
 * point to a parent through MOTHER_UUID with ON DELETE CASCADE: licence products to the licence
 * table, executions to the job-tracking table, and rules to the group table. The classes share no
 * state with one another.
 */
using ElreRen.Common;
using PelvatraOmega_DATA.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    /// <summary>
    /// Creates the licence table. Its product rows in VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH
    /// point back to its UUID. No column has a DEFAULT, so every insert must supply each NOT NULL
    /// column, including the timestamps, MD5_CHECKSUM, the IS_LITE/IS_PRODUCTION flags,
    /// DISABLE_CALLBACK and LICENSE.
    /// </summary>
    public class PrepareOmegaLicenseTable : PrepareSqlTables
    {
        /// <summary>
        /// The same literal table name appears in this base call, in the CREATE TABLE below and in
        /// the REFERENCES clause of the product table, so a rename has to change all three places
        /// together.
        /// </summary>
        public PrepareOmegaLicenseTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH")
        {
        }

        /// <summary>
        /// Returns the model class's simple name, such as "OmegaLicenseTable", and not the SQL
        /// table name. Because typeof(...).Name is read at run time, renaming the model class
        /// changes this string.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name leaves out the namespace, so two model types with the same simple
            // name in different namespaces would give the same check name.
            return typeof(OmegaLicenseTable).Name;
        }

        /// <summary>
        /// Builds a single statement, because this table gets no secondary index; only the UUID
        /// primary key is indexed. MD5_CHECKSUM is sized at 32 characters, the length of an MD5
        /// digest written as hex (16 bytes × 2).
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Each string in the list is one whole statement. The verbatim @"..." literal keeps
            // the SQL's line breaks and tabs as written, and ToArray turns the list into the array
            // the override must return.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH](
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
	[LICENSE_STATUS] [int] NULL,
	[LICENSED_MESSAGE] [ntext] NULL,
	[APPLY_LICENSE_TIME_UTC] [datetime] NOT NULL,
	[LICENSE_FILE_NAME] [nvarchar](256) NULL,
	[LICENSED_DOMAIN] [nvarchar](256) NULL,
	[LICENSED_SERVER] [ntext] NULL,
	[EXPIRATION_UTC] [datetime] NOT NULL,
	[LICENSED_PACKAGE] [nvarchar](256) NULL,
	[LICENSED_TIER] [ntext] NULL,
	[IS_LITE_LICENSE] [bit] NOT NULL,
	[IS_PRODUCTION_LICENSE] [bit] NOT NULL,
	[IS_PELVATRA_REPORTER_LICENSED] [bit] NULL,
	[IS_PELVATRA_SIEM_COMPLETE_LICENSED] [bit] NULL,
	[IS_TOTAL_APPLICATION_ASSURANCE_LICENSED] [bit] NULL,
	[CLOUD_SUBSCRIPTION_SIZE] [nvarchar](256) NULL,
	[DISABLE_CALLBACK] [bit] NOT NULL,
	[COMPANY] [nvarchar](256) NULL,
	[CONTACT] [nvarchar](256) NULL,
	[EMAIL] [nvarchar](256) NULL,
	[PHONE] [nvarchar](256) NULL,
	[ADDRESS_1] [nvarchar](256) NULL,
	[ADDRESS_2] [nvarchar](256) NULL,
	[CITY] [nvarchar](256) NULL,
	[STATE] [nvarchar](256) NULL,
	[ZIPCODE] [nvarchar](256) NULL,
	[COUNTRY] [nvarchar](256) NULL,
	[SALEREP] [nvarchar](256) NULL,
	[LICENSE] [ntext] NOT NULL
)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Stores the products under a licence. NAME is required, and the integer columns from WINDOWS
    /// to GENERIC are all nullable, so a product row can leave any of them unset.
    /// </summary>
    public class PrepareOmegaLicenseProductTable : PrepareSqlTables
    {
        /// <summary>
        /// Passes the product table name. It must match the name used in both the CREATE TABLE and
        /// the CREATE INDEX strings returned below.
        /// </summary>
        public PrepareOmegaLicenseProductTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // The schema check is keyed by the OmegaLicenseProductTable model class name, not by
            // the table name.
            return typeof(OmegaLicenseProductTable).Name;
        }

        /// <summary>
        /// Returns two statements in order. The table with its foreign key comes first, then a
        /// non-unique index on MOTHER_UUID. The index has to follow the table, since an index
        /// cannot be created on a table that does not exist yet.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Because of ON DELETE CASCADE, deleting a licence row deletes its product rows as
            // well. Code that replaces a licence by delete-then-insert therefore has to write the
            // products again.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[ABBREV] [nvarchar](256) NULL,
	[WINDOWS] [int] NULL,
	[WORKSTATION] [int] NULL,
	[UNIX] [int] NULL,
	[IP] [int] NULL,
	[AS400] [int] NULL,
	[CLUSTER] [int] NULL,
	[PRINTER] [int] NULL,
	[XENHOST] [int] NULL,
	[VMWARE_OBJECT] [int] NULL,
	[INTERNET_OBJECT] [int] NULL,
	[OFFICE365] [int] NULL,
	[SQLMI] [int] NULL,
	[LINK] [int] NULL,
	[EAP] [int] NULL,
	[GENERIC] [int] NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGALICENSEPRODUCT_OMEGALICENSE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_50BA07C6-FE84-4DC4-B60E-FEF339FB0D6C] ON [VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Holds one status row per machine and port. STATUS, USE_FINA and LAST_POLL_TIME_UTC are
    /// required, while the traffic figures (float) and Wi-Fi counts may be null.
    /// </summary>
    public class PrepareOmegaSLAStatusTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name passed here is the one named in both statements below.
        /// </summary>
        public PrepareOmegaSLAStatusTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_SLA_STATUS")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Reports the OmegaSLAStatusTable model name for the schema check.
            return typeof(OmegaSLAStatusTable).Name;
        }

        /// <summary>
        /// The unique index on (MACHINE, PORT) rejects a second insert for a machine and port pair
        /// that already has a row, so writers refresh a pair by updating its existing row.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Two statements: the CREATE TABLE, then the unique index that depends on it.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_SLA_STATUS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[PORT] [nvarchar](256) NULL,
	[STATUS] [bit] NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[LAST_ALIVE_TIME_UTC] [datetime] NULL,
	[USE_FINA] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[PORT_STATUS_VALUE] [int] NULL,
	[PORT_STPSTATE_VALUE] [int] NULL,
	[PORT_DISABLED] [bit] NULL,
	[IN_MBPS] [float] NULL,
	[OUT_MBPS] [float] NULL,
	[IN_MBYTES] [float] NULL,
	[OUT_MBYTES] [float] NULL,
	[WIFI_CLIENTS] [int] NULL,
	[WIFI_GUESTS] [int] NULL,
	[LAST_POLL_TIME_UTC] [datetime] NOT NULL
)
"
                ,
                @"
CREATE UNIQUE INDEX [IX_NAME_3DADEE85-6783-49C9-B17D-1BD972585648] ON [VALNEVO_OMEGA_SLA_STATUS] ([MACHINE] ASC, [PORT] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// The class name says rule execution, but the table is VALNEVO_OMEGA_BAD_RULE_STAT and holds
    /// per-day failure counts keyed by machine, vendor, rule and date.
    /// </summary>
    public class PrepareOmegaRuleExecutionTable : PrepareSqlTables
    {
        /// <summary>
        /// Passes VALNEVO_OMEGA_BAD_RULE_STAT as the table name, even though the class and model
        /// names speak of rule execution.
        /// </summary>
        public PrepareOmegaRuleExecutionTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_BAD_RULE_STAT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // The check name comes from OmegaRuleExecutionTable, so it does not match the SQL
            // table name the way most of the other classes here do.
            return typeof(OmegaRuleExecutionTable).Name;
        }

        /// <summary>
        /// The unique index covers MACHINE, VENDOR, RULE and DATE. A second insert with the same
        /// four values fails, so raising a day's FAILURE count means updating the existing row.
        /// DATE is a full datetime: for example, 10:00 and 14:00 on the same day are two different
        /// keys unless writers store the time part as midnight.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Only RULE is nullable among the four indexed columns; MACHINE, VENDOR and DATE must
            // always be supplied.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BAD_RULE_STAT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[VENDOR] [nvarchar](256) NOT NULL,
	[RULE] [nvarchar](256) NULL,
	[DATE] [datetime] NOT NULL,
	[FAILURE] [int] NULL,
	[LAST_SUCCESS_TIME_UTC] [datetime] NULL,
	[LAST_FAILURE_TIME_UTC] [datetime] NULL,
	[FINA_ENGINE] [nvarchar](256) NULL,
	[FINA_REASON] [ntext] NULL
)
"
                ,
                @"
CREATE UNIQUE INDEX [IX_NAME_1853A7AB-B1A1-4F60-978D-56752B96933B] ON [VALNEVO_OMEGA_BAD_RULE_STAT] ([MACHINE] ASC, [VENDOR] ASC, [RULE] ASC, [DATE] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Records audit-failure events per machine. TOTAL and the first and last event times are NOT
    /// NULL, so each insert must supply a count and both bounds.
    /// </summary>
    public class PrepareOmegaExcessiveAuditFailureTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name passed here matches the name in both statements below.
        /// </summary>
        public PrepareOmegaExcessiveAuditFailureTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Reports the OmegaExcessiveAuditFailureTable model name for the schema check.
            return typeof(OmegaExcessiveAuditFailureTable).Name;
        }

        /// <summary>
        /// Unlike the rule-stat table, the index here is not unique. Several rows may share
        /// machine, event ID and event date, and the index only speeds lookups on those columns.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // The table statement comes first and the index second, because the index needs the
            // table to exist.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[EVENT_ID] [int] NOT NULL,
	[EVENT_DATE_UTC] [datetime] NOT NULL,
	[EVENT_SOURCE] [nvarchar](256) NULL,
	[EVENT_CATEGORY] [nvarchar](256) NULL,
	[MESSAGE] [ntext] NULL,
	[COMPARE] [ntext] NULL,
	[TOTAL] [int] NOT NULL,
	[FIRST_EVENT_TIME_UTC] [datetime] NOT NULL,
	[LAST_EVENT_TIME_UTC] [datetime] NOT NULL
)
"
                ,
                @"
CREATE INDEX [IX_NAME_9D706D81-E40A-422E-8F47-8EBE9B593F85] ON [VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE] ([MACHINE] ASC, [EVENT_ID] ASC, [EVENT_DATE_UTC] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// MOTHER is plain nvarchar text, not a foreign key, so the schema does not tie a row here to
    /// any other table. The row carries two 32-character checksum columns: MD5_CHECKSUM is required
    /// and CHECKSUM may be null.
    /// </summary>
    public class PrepareOmegaDaughterTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name passed here is the one named in the CREATE TABLE and the unique index
        /// below.
        /// </summary>
        public PrepareOmegaDaughterTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_DAUGHTER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Reports the OmegaDaughterTable model name for the schema check.
            return typeof(OmegaDaughterTable).Name;
        }

        /// <summary>
        /// The unique index on NAME allows only one row per name, so registering an existing name
        /// again must update its row instead of inserting one.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Besides the audit columns, an insert must supply NAME, REMOTE, USE_DST, TZ_BIAS,
            // POOL_SIZE, STATUS, DR_BACKUP_ENGINE and WEIGHT, since none of these has a DEFAULT.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_DAUGHTER](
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
	[NAME] [nvarchar](256) NOT NULL,
	[MOTHER] [nvarchar](256) NULL,
	[REMOTE] [bit] NOT NULL,
	[PROTOCOL] [nvarchar](256) NULL,
	[CLUSTER] [nvarchar](256) NULL,
	[ACCOUNT] [nvarchar](256) NULL,
	[LOCATION] [nvarchar](256) NULL,
	[DESCRIPTION] [ntext] NULL,
	[DISPLAY_VERSION] [nvarchar](256) NULL,
	[VERSION] [nvarchar](256) NULL,
	[NETBIOS] [nvarchar](256) NULL,
	[HOME_PATH] [nvarchar](256) NULL,
	[SHARE] [nvarchar](256) NULL,
	[OS] [nvarchar](256) NULL,
	[CPU] [nvarchar](256) NULL,
	[CORE] [int] NULL,
	[MEMORY] [int] NULL,
	[TZ] [nvarchar](256) NULL,
	[USE_DST] [bit] NOT NULL,
	[TZ_BIAS] [int] NOT NULL,
	[IP_ADDRESS] [nvarchar](256) NULL,
	[FQDN] [nvarchar](256) NULL,
	[POOL_SIZE] [int] NOT NULL,
	[STATUS] [int] NOT NULL,
	[DR_BACKUP_ENGINE] [bit] NOT NULL,
	[WEIGHT] [int] NOT NULL,
	[HEARTBEAT] [datetime] NULL,
	[CHECKSUM] [nvarchar](32) NULL
)
"
                ,
                @"
CREATE UNIQUE INDEX [IX_NAME_80470920-7296-4BC3-9DF2-AB7E0329E4D3] ON [VALNEVO_OMEGA_DAUGHTER] ([NAME] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Follows the same shape as the daughter table but has no MOTHER, CLUSTER, STATUS,
    /// DR_BACKUP_ENGINE or WEIGHT columns, and adds SCHEDULER. Code that shares row mapping between
    /// the two tables has to allow for these differences.
    /// </summary>
    public class PrepareOmegaAgentTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name passed here matches the name used in both statements below.
        /// </summary>
        public PrepareOmegaAgentTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_AGENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Reports the OmegaAgentTable model name for the schema check.
            return typeof(OmegaAgentTable).Name;
        }

        /// <summary>
        /// The unique index on NAME allows one agent row per name.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Required non-audit columns are NAME, REMOTE, USE_DST, TZ_BIAS and POOL_SIZE.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_AGENT](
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
	[NAME] [nvarchar](256) NOT NULL,
	[REMOTE] [bit] NOT NULL,
	[PROTOCOL] [nvarchar](256) NULL,
	[DESCRIPTION] [ntext] NULL,
	[SCHEDULER] [nvarchar](256) NULL,
	[LOCATION] [nvarchar](256) NULL,
	[DISPLAY_VERSION] [nvarchar](256) NULL,
	[VERSION] [nvarchar](256) NULL,
	[NETBIOS] [nvarchar](256) NULL,
	[ACCOUNT] [nvarchar](256) NULL,
	[HOME_PATH] [nvarchar](256) NULL,
	[SHARE] [nvarchar](256) NULL,
	[OS] [nvarchar](256) NULL,
	[CPU] [nvarchar](256) NULL,
	[CORE] [int] NULL,
	[MEMORY] [int] NULL,
	[TZ] [nvarchar](256) NULL,
	[USE_DST] [bit] NOT NULL,
	[TZ_BIAS] [int] NOT NULL,
	[IP_ADDRESS] [nvarchar](256) NULL,
	[FQDN] [nvarchar](256) NULL,
	[POOL_SIZE] [int] NOT NULL,
	[HEARTBEAT] [datetime] NULL,
	[CHECKSUM] [nvarchar](32) NULL
)
"
                ,
                @"
CREATE UNIQUE INDEX [IX_NAME_0C19D8C4-A6F0-490A-BC64-1329EFCAE33F] ON [VALNEVO_OMEGA_AGENT] ([NAME] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Key-value settings table. KEY_NAME is required and unique, while KEY_VALUE (ntext) and
    /// KEY_TYPE may both be null, so a key can exist with no value.
    /// </summary>
    public class PrepareOmegaConfigTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name passed here matches the name used in both statements below.
        /// </summary>
        public PrepareOmegaConfigTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_CONFIGURATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Reports the OmegaConfigTable model name for the schema check.
            return typeof(OmegaConfigTable).Name;
        }

        /// <summary>
        /// The unique index on KEY_NAME means setting an existing key must update its row, because
        /// a second insert with the same name fails.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_CONFIGURATION](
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
                ,
                @"
CREATE UNIQUE INDEX [IX_NAME_ABE4C60A-3621-40F0-ADD9-90B331BC3422] ON [VALNEVO_OMEGA_CONFIGURATION] ([KEY_NAME] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Keeps one state row per rule and machine. The state is stored as text in TASK_STATE_JSON,
    /// and the schema does not check that the text is JSON.
    /// </summary>
    public class PrepareOmegaTaskStateTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name passed here matches the name used in both statements below.
        /// </summary>
        public PrepareOmegaTaskStateTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_TASK_STATE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Reports the OmegaTaskStateTable model name for the schema check.
            return typeof(OmegaTaskStateTable).Name;
        }

        /// <summary>
        /// The unique index is on (RULE, MACHINE), and both columns are NOT NULL, so every row has
        /// a complete key.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_TASK_STATE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[LASTRUNTIME] [datetime] NULL,
	[TASK_STATE_JSON] [ntext] NULL
)
"
                ,
                @"
CREATE UNIQUE INDEX [IX_NAME_44249E1D-86AA-495A-BAB9-B8ADAD01E159] ON [VALNEVO_OMEGA_TASK_STATE] ([RULE] ASC, [MACHINE] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Tracks each group and machine pair. TASKSTATE (int, NOT NULL) and TASKSTATUS (int, nullable)
    /// are separate columns with similar names, and only TASKSTATUS is indexed.
    /// </summary>
    public class PrepareOmegaJobWatermarkTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name passed here is also the target of the foreign key in the executions
        /// table.
        /// </summary>
        public PrepareOmegaJobWatermarkTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_JOBWATERMARK")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Reports the OmegaJobWatermarkTable model name for the schema check.
            return typeof(OmegaJobWatermarkTable).Name;
        }

        /// <summary>
        /// Returns three statements: the table, a unique index on (RELATOR, MACHINE), and a
        /// non-unique index on TASKSTATUS. Both indexes follow the table they are built on.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // RELATOR here is stored as text, not as a foreign key to the group table's UUID.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_JOBWATERMARK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RELATOR] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[SUBMITTER] [nvarchar](256) NULL,
	[TE] [nvarchar](256) NULL,
	[EXECUTOR] [nvarchar](256) NULL,
	[TASKSTATUS] [int] NULL,
	[LASTRUNTIME] [datetime] NULL,
	[NEXTRUNTIME] [datetime] NULL,
	[TASKSTATE] [int] NOT NULL,
	[MACHINES_OF_WORKFLOW] [ntext] NULL
)
"
                ,
                @"
CREATE UNIQUE INDEX [IX_NAME_47015AE1-B612-498B-B9A0-02D432574896] ON [VALNEVO_OMEGA_JOBWATERMARK] ([RELATOR] ASC, [MACHINE] ASC)
"
                ,
                @"
CREATE INDEX [IX_TASKSTATUS_5BB48C97-EAD9-4A0E-A262-FB360A36EF34] ON [VALNEVO_OMEGA_JOBWATERMARK] ([TASKSTATUS] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Each execution row belongs to one job-tracking row through MOTHER_UUID. Deleting that parent
    /// in VALNEVO_OMEGA_JOBWATERMARK removes all its executions by cascade.
    /// </summary>
    public class PrepareOmegaExecJobTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name passed here matches the name used in all four statements below.
        /// </summary>
        public PrepareOmegaExecJobTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_EXECJOBS")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Reports the OmegaExecJobTable model name for the schema check.
            return typeof(OmegaExecJobTable).Name;
        }

        /// <summary>
        /// Returns four statements in order: the table with its cascading foreign key, then
        /// separate non-unique indexes on MOTHER_UUID, EXECUTETIME and TASKSTATUS.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // ADHOC is the only NOT NULL column after the keys, so every insert must supply it
            // along with MOTHER_UUID.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_EXECJOBS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[SUBMITTER] [nvarchar](256) NULL,
	[TE] [nvarchar](256) NULL,
	[EXECUTOR] [nvarchar](256) NULL,
	[POOL_ID] [int] NULL,
	[EXECUTETIME] [datetime] NULL,
	[TASKSTATUS] [int] NULL,
	[ADHOC] [int] NOT NULL,
	[JOB_NUMBER] [int] NULL,
	[WATERFALL] [bit] NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGAEXECJOB_OMEGAJOBWATERMARK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_JOBWATERMARK] ([UUID])
	ON DELETE CASCADE
)
"
                ,
                @"
CREATE INDEX [MOTHER_UUID_7DEFC9E1-E589-4EF9-8727-C5597881A331] ON [VALNEVO_OMEGA_EXECJOBS] ([MOTHER_UUID] ASC)
"
                ,
                @"
CREATE INDEX [IX_EXECUTETIME_60F5A876-9120-45DF-B9EF-404F6260D08D] ON [VALNEVO_OMEGA_EXECJOBS] ([EXECUTETIME] ASC)
"
                ,
                @"
CREATE INDEX [IX_TASKSTATUS_134F9FAD-63F1-4D20-B094-853EA13942D6] ON [VALNEVO_OMEGA_EXECJOBS] ([TASKSTATUS] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Holds one row per group name. POST_RELATOR_UUID is a nullable uniqueidentifier with no
    /// foreign key, so the schema does not check that it names an existing row. FOLDER_PATH allows
    /// 512 characters, where most text columns here allow 256.
    /// </summary>
    public class PrepareOmegaRelatorTable : PrepareSqlTables
    {
        /// <summary>
        /// This table name is also the target of the foreign key in the group rule table.
        /// </summary>
        public PrepareOmegaRelatorTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_RELATOR")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Reports the OmegaRelatorTable model name for the schema check.
            return typeof(OmegaRelatorTable).Name;
        }

        /// <summary>
        /// The unique index on NAME permits one row per group name.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // An insert must supply every NOT NULL flag, since none has a DEFAULT. These are
            // BUNDLED, TESTMODE, AUTO_RESOLUTION, USE_TIME_ZONE, DST, RERUN_IF_CANCELLED,
            // FIRE_GROUP_ALERT_ALWAYS, POST_RELATOR_BROKEN_NODE_ONLY,
            // NOT_RUN_RULES_ON_INACCESSIBLE_NODE and FIRE_EVENT_ON_PREREQ_RULE, along with
            // TRACE_FLAG.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR](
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
	[NAME] [nvarchar](256) NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[TESTMODE] [bit] NOT NULL,
	[SUSPEND_START_TIME_UTC] [datetime] NULL,
	[SUSPEND_MINUTES] [int] NULL,
	[POOL_ID] [int] NULL,
	[AUTO_RESOLUTION] [bit] NOT NULL,
	[USE_TIME_ZONE] [bit] NOT NULL,
	[TIME_ZONE] [nvarchar](256) NULL,
	[DST] [bit] NOT NULL,
	[RERUN_IF_CANCELLED] [bit] NOT NULL,
	[SLA_ROOT_CAUSE] [int] NULL,
	[FIRE_GROUP_ALERT_ALWAYS] [bit] NOT NULL,
	[FIRE_ONCE_EVERY] [int] NULL,
	[RECHECK_INTERVAL] [int] NULL,
	[PRIORITY] [int] NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[TRACE_FLAG] [int] NOT NULL,
	[POST_RELATOR_UUID] [uniqueidentifier] NULL,
	[POST_RELATOR_EVERY] [int] NULL,
	[POST_RELATOR_FOR] [int] NULL,
	[POST_RELATOR_BROKEN_NODE_ONLY] [bit] NOT NULL,
	[NOT_RUN_RULES_ON_INACCESSIBLE_NODE] [bit] NOT NULL,
	[RUN_PREREQ_RULE_ON_CUSTOM_NODE] [nvarchar](256) NULL,
	[FIRE_EVENT_ON_PREREQ_RULE] [bit] NOT NULL,
	[PREREQ_RULE_SLA_STATUS] [bit] NULL,
	[PREREQ_RULE_SLA_INSTANCE] [nvarchar](256) NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL,
	[TIMEOUT] [int] NULL
)
"
                ,
                @"
CREATE UNIQUE INDEX [IX_NAME_5211AB4A-7CBD-42D6-8D51-15B46F4B1D77] ON [VALNEVO_OMEGA_RELATOR] ([NAME] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Holds the rules of a group. MOTHER_UUID must match an VALNEVO_OMEGA_RELATOR row, and
    /// deleting the group removes its rules by cascade.
    /// </summary>
    public class PrepareOmegaRelatorRuleTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name passed here matches the name used in both statements below.
        /// </summary>
        public PrepareOmegaRelatorRuleTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_RULE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Reports the OmegaRelatorRuleTable model name for the schema check.
            return typeof(OmegaRelatorRuleTable).Name;
        }

        /// <summary>
        /// Two statements: the table with its foreign key, then a non-unique index on MOTHER_UUID.
        /// The index is not unique, so one group may hold many rules, including repeats of the same
        /// RULE value.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // FIRE_EVENT_ALWAYS, ACTION_OUTPUT_AS_RCA and PREREQUISITE are NOT NULL bits, so each
            // rule insert must set all three.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_RULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[ASSEMBLY_PREFIX] [nvarchar](256) NULL,
	[PARAMETERS] [ntext] NULL,
	[ACTION] [nvarchar](256) NULL,
	[FIRE_EVENT_ALWAYS] [bit] NOT NULL,
	[ACTION_OUTPUT_AS_RCA] [bit] NOT NULL,
	[PREREQUISITE] [bit] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGARELATORRULE_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID])
	ON DELETE CASCADE
)
"
                ,
                @"
CREATE INDEX [MOTHER_UUID_0E682D9C-B9B6-402F-BA3C-922EA563E3BB] ON [VALNEVO_OMEGA_RELATOR_RULE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
