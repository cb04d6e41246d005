/*
 * Describes the SQLite table VALNEVO_AAM_CONSOLE_ARCHIVE, a wide record of alerts with machine,
 * rule, priority, status, operator and several UTC times. Unlike the configuration table, it has
 * no audit, checksum or row-version columns. The constructor passes the connection string, a null
 * schema and the table name to the shared base, and the two overrides supply the model type name
 * and the SQL statements.
 */
using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
    {
    /// <summary>
    /// Prepares everything about the ValneVo Agent Dashboard Archive table hosted by a SQLITE database
    /// </summary>
    public class PrepareEventArchiveTable : Common.PrepareSqlTables
        {
        /// <summary>
        /// The public constructor
        /// </summary>
        /// <param name="connectionString">THe SQL server connection string</param>
        public PrepareEventArchiveTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_CONSOLE_ARCHIVE")
                {
                }

        //*****************************************************************************************************************
        public override string GetSchemaCheckObjectName()
            {
            // Returns "EventArchiveTable", the model's simple type name without its namespace.
            return typeof(EventArchiveTable).Name;
            }

        //*****************************************************************************************************************
        protected override string[] GetCreationScript()
        {
#pragma warning disable IDE0300 // Simplify collection initialization
            // PRIORITY, STATUS, ALERT_TIME_UTC and RECORD_TIME_UTC are NOT NULL, so every archived
            // row must carry them. The index is not unique and orders by MACHINE first, then RULE.
            // It helps most with lookups that give MACHINE, either alone or together with RULE.
            return new List<string>
            {

//VALNEVO_AAM_CONSOLE_ARCHIVE

@"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ARCHIVE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[PORT] [nvarchar](256) NULL,
	[KEYWORDS] [ntext] NULL,
	[PRIORITY] [int] NOT NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[APP_NAME] [nvarchar](256) NULL,
	[SCHEDULER] [ntext] NULL,
	[ENGINE] [ntext] NULL,
	[ALERT_TIME_UTC] [datetime] NOT NULL,
	[RECORD_TIME_UTC] [datetime] NOT NULL,
	[SHORT_DESCRIPTION] [ntext] NULL,
	[LONG_DESCRIPTION] [ntext] NULL,
	[SEVERITY] [int] NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[STATUS] [int] NOT NULL,
	[ALERT_MEMO] [ntext] NULL,
	[ANSWER_TIME_UTC] [datetime] NULL,
	[MEMO] [ntext] NULL,
	[OPERATOR] [nvarchar](256) NULL,
	[ALERT_FIRE_TIME_UTC] [datetime] NULL,
	[AGMONITORINGGROUP] [nvarchar](256) NULL,
	[OPERATOR_TIME_UTC] [datetime] NULL,
	[AGRECIPIENTS] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL
)
",

// Indexes
@"
CREATE INDEX [IX_RULE_NAME_6E88C5EC-D0C8-4262-89C3-EAEED5ED7A99] ON [VALNEVO_AAM_CONSOLE_ARCHIVE] ([MACHINE] ASC, [RULE] ASC)
",
            }.ToArray();
#pragma warning restore IDE0300 // Simplify collection initialization
            }
        }
    }
