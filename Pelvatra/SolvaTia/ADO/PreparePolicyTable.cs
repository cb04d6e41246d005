/*
 * Supplies the creation scripts for the policy table and the model type name checked against the
 * table's structure. Each row is a wide set of settings with audit columns for who created and
 * last modified the policy. VALNEVO_SIEM_POLICY_PARAM references this table by UUID with cascading
 * delete, so the policy table must exist first, and deleting a policy removes its parameters.
 */
using System.Data.SqlClient;
using RalriTor;
using PelvatraSIEM_DATA.Models;
using log4net;

using SolvaTia.Common;
using System.Collections.Generic;

namespace SolvaTia.ADO
{
    #region Prepare Policy Table

    /// <summary>
    /// a Class returning the scripts to create POLICY table
    /// </summary>
    public class PreparePolicyTable : PrepareSqlTables
    {
        /// <summary>
        /// Passes a null schema, so the table is created under its bare name "VALNEVO_SIEM_POLICY",
        /// which the creation scripts also use unqualified.
        /// </summary>
        public PreparePolicyTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_POLICY")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "PolicyTable", the simple name of the model type, without its namespace.
            return typeof(PolicyTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // In SQL Server the timestamp column ROWVERSION is set and bumped by the database on
            // every insert and update, so no code writes it. MD5_CHECKSUM is sized at 32
            // characters, the length of an MD5 digest written as hex.
            List<string> listString = new List<string>
            {
                @"
CREATE TABLE [VALNEVO_SIEM_POLICY](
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
	[LOGIC_UUID] [uniqueidentifier] NOT NULL,
	[IGNORE_PAST] [int] NOT NULL,
	[PAST_UNIT] [int] NOT NULL,
	[REPOSITORY] [ntext] NULL,
	[THRESHOLD] [int] NULL,
	[WORK_HOUR_THRESHOLD] [int] NULL,
	[OFF_HOUR_THRESHOLD] [int] NULL,
	[USE_PAST_AVERAGE] [bit] NOT NULL,
	[INSTANCES] [ntext] NULL,
	[INSTANCE_CONDITION] [int] NULL,
	[INSTANCE_MATCH_CASE] [bit] NOT NULL,
	[INSTANCE_MATCH_WHOLE_WORD] [bit] NOT NULL,
	[SAVE_ALL_INSTANCE] [bit] NOT NULL,
	[MONITORING_GROUPS] [ntext] NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[SAVE_TO_APU] [bit] NOT NULL,
	[DATA_STORE] [nvarchar](256) NULL,
	[LOGEACH] [bit] NOT NULL,
	[LOGEACH_AFTER] [int] NULL,
	[CHECK_OCCURRENCE] [bit] NOT NULL,
	[OCCURRENCE] [int] NULL,
	[RESET_AFTER] [int] NULL,
	[IGNORE_SAME_EVENT_LOOKBACK] [int] NULL,
	[URL] [nvarchar](256) NULL,
	[RUNBOOK] [ntext] NULL,
	[APPLICATION] [nvarchar](256) NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[START_TIME] [nvarchar](8) NULL,
	[REPEAT_EVERY] [int] NULL,
	[REPEAT_EVERY_UNIT] [int] NOT NULL,
	[REPEAT_UNTIL] [nvarchar](8) NULL,
	[ALERT] [nvarchar](256) NULL,
	[TESTMODE] [bit] NOT NULL,
	[TRACE_FLAG] [int] NOT NULL,
	[SERVICENOW_EXTRA] [ntext] NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME_E65D2E37-81CF-461E-BA19-4AF6DDDC8244] ON [VALNEVO_SIEM_POLICY] ([NAME] ASC)
"
            };

            // The second statement adds a unique index on NAME, so inserting a second policy with
            // an existing name fails. It must run after the CREATE TABLE it targets.
            return listString.ToArray();
        }
    }
    #endregion
}
