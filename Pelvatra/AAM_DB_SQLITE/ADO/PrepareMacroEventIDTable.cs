using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
    {
    /// <summary>
    /// Prepares everything about the ValneVo Agent Macro Event ID table hosted by a SQLITE database
    /// </summary>
    public class PrepareMacroEventIDTable : Common.PrepareSqlTables
        {
        /// <summary>
        /// The public constructor
        /// </summary>
        /// <param name="connectionString">THe SQL server connection string</param>
        public PrepareMacroEventIDTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MACRO_EVENT_ID")
                {
                }

        //*****************************************************************************************************************
        public override string GetSchemaCheckObjectName()
            {
            // The table is checked against the MacroEventIDTable model type. A property added to
            // that model but not to this script is reported as a missing column.
            return typeof(MacroEventIDTable).Name;
            }

        //*****************************************************************************************************************
        protected override string[] GetCreationScript()
        {
#pragma warning disable IDE0300 // Simplify collection initialization
            // The columns are the same as in VALNEVO_AAM_MACRO_USER, but this is a separate table
            // with its own uniquely named index. Only one row may exist per NAME, and inserting a
            // duplicate fails. BUNDLED is NOT NULL. The index is created after the table, because
            // CREATE INDEX fails on a table that does not exist yet.
            return new List<string>
            {

//VALNEVO_AAM_MACRO_EVENT_ID

@"
CREATE TABLE [VALNEVO_AAM_MACRO_EVENT_ID](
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
	[DEFINITION] [ntext] NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
",

// Indexes
@"
CREATE UNIQUE INDEX [IX_NAME_A2B41EDF-6D77-4549-9213-3201E48D59F2] ON [VALNEVO_AAM_MACRO_EVENT_ID] ([NAME] ASC)
",
            }.ToArray();
#pragma warning restore IDE0300 // Simplify collection initialization
            }
        }
    }
