/*
 * Describes the SQLite table VALNEVO_AAM_EVENT_FIRED. Each row records one instance of an event
 * for a rule and machine, with an SLA flag, alert times, and ok and failed counts. It also has the
 * same audit and checksum columns as the configuration table. The constructor passes the
 * connection string, a null schema and the table name to the shared base, and the overrides give
 * the model type name and the three SQL statements.
 */
using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
    {
    /// <summary>
    /// Prepares everything about the ValneVo Agent Dashboard Undecorated table hosted by a SQLITE database
    /// </summary>
    public class PrepareEventFiredTable : Common.PrepareSqlTables
        {
        /// <summary>
        /// The public constructor
        /// </summary>
        /// <param name="connectionString">THe SQL server connection string</param>
        public PrepareEventFiredTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_EVENT_FIRED")
                {
                }

        //*****************************************************************************************************************
        public override string GetSchemaCheckObjectName()
            {
            // Returns "EventFiredTable", the model's simple type name without its namespace.
            return typeof(EventFiredTable).Name;
            }

        //*****************************************************************************************************************
        protected override string[] GetCreationScript()
        {
#pragma warning disable IDE0300 // Simplify collection initialization
            // Both indexes follow the table, because they refer to it. The unique index on
            // INSTANCE_UUID allows one row per instance. EVENT_UUID is not unique, so one event
            // may have many rows. The second index orders by RULE then MACHINE, the reverse of the
            // archive table's index.
            return new List<string>
            {

//VALNEVO_AAM_EVENT_FIRED

@"
CREATE TABLE [VALNEVO_AAM_EVENT_FIRED](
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
	[EVENT_UUID] [uniqueidentifier] NOT NULL,
	[INSTANCE_UUID] [uniqueidentifier] NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[KEYWORDS] [ntext] NULL,
	[SLA] [bit] NOT NULL,
	[ALERT_TIME_UTC] [datetime] NOT NULL,
	[RECORD_TIME_UTC] [datetime] NOT NULL,
	[ALERT_FIRE_TIME_UTC] [datetime] NULL,
	[ALERT_OK_COUNT] [int] NULL,
	[ALERT_FAILED_COUNT] [int] NULL,
	[VENDOR] [nvarchar](256) NULL
)
",

// Indexes
@"
CREATE UNIQUE INDEX [IX_INSTANCE_UUID_BEA61F1E-2783-4E19-A67A-E10DBF348250] ON [VALNEVO_AAM_EVENT_FIRED] ([INSTANCE_UUID] ASC)
",
@"
CREATE INDEX [IX_RULE_EB23B66E-BFFD-4621-BCB4-E9E99B29F61C] ON [VALNEVO_AAM_EVENT_FIRED] ([RULE] ASC, [MACHINE] ASC)
",
            }.ToArray();
#pragma warning restore IDE0300 // Simplify collection initialization
            }
        }
    }
