using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
    {
    /// <summary>
    /// Prepares everything about the ValneVo Agent Macro Account table hosted by a SQLITE database
    /// </summary>
    public class PrepareMacroAccountTable : Common.PrepareSqlTables
        {
        /// <summary>
        /// The public constructor
        /// </summary>
        /// <param name="connectionString">THe SQL server connection string</param>
        public PrepareMacroAccountTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MACRO_ACCOUNT")
                {
                }

        //*****************************************************************************************************************
        public override string GetSchemaCheckObjectName()
            {
            // The table is checked against the MacroAccountTable model type. A property added to
            // that model but not to this script is reported as a missing column.
            return typeof(MacroAccountTable).Name;
            }

        //*****************************************************************************************************************
        protected override string[] GetCreationScript()
        {
#pragma warning disable IDE0300 // Simplify collection initialization
            // This table has the same columns as VALNEVO_AAM_MACRO_PROGRAM. The account item table
            // refers to it, so it must be created first. The unique index on NAME allows only one
            // account per name, and inserting a duplicate fails. The index name's suffix is
            // different from the one in the program table, so each index name stays distinct.
            return new List<string>
            {

//VALNEVO_AAM_MACRO_ACCOUNT

@"
CREATE TABLE [VALNEVO_AAM_MACRO_ACCOUNT](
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
	[FOLDER_PATH] [nvarchar](512) NULL
)
",

// Indexes
@"
CREATE UNIQUE INDEX [IX_NAME_32BDE764-8E33-4682-861B-5422B6704CCD] ON [VALNEVO_AAM_MACRO_ACCOUNT] ([NAME] ASC)
",
            }.ToArray();
#pragma warning restore IDE0300 // Simplify collection initialization
            }
        }
    }
