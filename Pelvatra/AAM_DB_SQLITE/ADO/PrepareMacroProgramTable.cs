using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
    {
    /// <summary>
    /// Prepares everything about the ValneVo Agent Macro Program table hosted by a SQLITE database
    /// </summary>
    public class PrepareMacroProgramTable : Common.PrepareSqlTables
        {
        /// <summary>
        /// The public constructor
        /// </summary>
        /// <param name="connectionString">THe SQL server connection string</param>
        public PrepareMacroProgramTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MACRO_PROGRAM")
                {
                }

        //*****************************************************************************************************************
        public override string GetSchemaCheckObjectName()
            {
            // The table is checked against the MacroProgramTable model type. A property added to
            // that model but not to this script is reported as a missing column.
            return typeof(MacroProgramTable).Name;
            }

        //*****************************************************************************************************************
        protected override string[] GetCreationScript()
        {
#pragma warning disable IDE0300 // Simplify collection initialization
            // The program table must exist before VALNEVO_AAM_MACRO_PROGRAM_ITEM, because that
            // table's foreign key refers to it. The unique index on NAME allows only one program
            // per name, and inserting a duplicate fails. BUNDLED is NOT NULL. FOLDER_PATH is sized
            // for up to 512 characters, which is wider than the 256-character name columns.
            return new List<string>
            {

//VALNEVO_AAM_MACRO_PROGRAM

@"
CREATE TABLE [VALNEVO_AAM_MACRO_PROGRAM](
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
CREATE UNIQUE INDEX [IX_NAME_8185B466-FB8C-4845-84FF-28C5920E2B88] ON [VALNEVO_AAM_MACRO_PROGRAM] ([NAME] ASC)
",
            }.ToArray();
#pragma warning restore IDE0300 // Simplify collection initialization
            }
        }
    }
