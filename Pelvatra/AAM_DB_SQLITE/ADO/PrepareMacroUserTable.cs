/*
 * Describes the SQLite table VALNEVO_AAM_MACRO_USER: one row per named macro, with its definition,
 * group and other access values, bundled flag, description and folder path, plus audit, lock and
 * checksum columns. Its columns match those of VALNEVO_AAM_MACRO_EVENT_ID. The constructor passes
 * the connection string, a null schema and the table name to the shared base, and the overrides
 * give the model type name and the SQL statements.
 */
using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
    {
    /// <summary>
    /// Prepares everything about the ValneVo Agent Macro User table hosted by a SQLITE database
    /// </summary>
    public class PrepareMacroUserTable : Common.PrepareSqlTables
        {
        /// <summary>
        /// The public constructor
        /// </summary>
        /// <param name="connectionString">THe SQL server connection string</param>
        public PrepareMacroUserTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MACRO_USER")
                {
                }

        //*****************************************************************************************************************
        public override string GetSchemaCheckObjectName()
            {
            // Returns "MacroUserTable", the model's simple type name without its namespace.
            return typeof(MacroUserTable).Name;
            }

        //*****************************************************************************************************************
        protected override string[] GetCreationScript()
        {
#pragma warning disable IDE0300 // Simplify collection initialization
            // NAME and BUNDLED are NOT NULL, so each row must supply both. The unique index on
            // NAME permits one macro per name, and inserting a duplicate fails. Its suffix differs
            // from the other tables' index names, which matters because SQLite requires index
            // names to be unique within a database.
            return new List<string>
            {

//VALNEVO_AAM_MACRO_USER

@"
CREATE TABLE [VALNEVO_AAM_MACRO_USER](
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
CREATE UNIQUE INDEX [IX_NAME_3B92A649-20BA-408F-9281-A240CF5F4E0E] ON [VALNEVO_AAM_MACRO_USER] ([NAME] ASC)
",
            }.ToArray();
#pragma warning restore IDE0300 // Simplify collection initialization
            }
        }
    }
