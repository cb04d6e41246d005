/*
 * Describes the SQLite table VALNEVO_AAM_KB, which stores content and its author for an
 * application, machine, machine type, rule and vendor. Besides the audit and checksum columns, it
 * carries lock columns for status, component, user, domain, machine, module, process, thread and
 * time. The constructor passes the connection string, a null schema and the table name to the
 * shared base, and the overrides give the model type name and the SQL statement.
 */
using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
    {
    /// <summary>
    /// Prepares everything about the ValneVo Agent Knowledge Base E table hosted by a SQLITE database
    /// </summary>
    public class PrepareKBTable : Common.PrepareSqlTables
        {
        /// <summary>
        /// The public constructor
        /// </summary>
        /// <param name="connectionString">THe SQL server connection string</param>
        public PrepareKBTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_KB")
                {
                }

        //*****************************************************************************************************************
        public override string GetSchemaCheckObjectName()
            {
            // Returns "KBTable", the model's simple type name without its namespace.
            return typeof(KBTable).Name;
            }

        //*****************************************************************************************************************
        protected override string[] GetCreationScript()
        {
#pragma warning disable IDE0300 // Simplify collection initialization
            // The script has a single statement and creates no index, so nothing here stops two
            // rows from sharing the same rule and machine. All seven content columns, from
            // APPLICATION to AUTHOR, are NOT NULL. Every lock column is nullable, so a row may
            // leave all of them empty.
            return new List<string>
            {

//VALNEVO_AAM_KB

@"
CREATE TABLE [VALNEVO_AAM_KB](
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
	[APPLICATION] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[MACHINE_TYPE] [nvarchar](256) NOT NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[VENDOR] [nvarchar](256) NOT NULL,
	[CONTENT] [ntext] NOT NULL,
	[AUTHOR] [nvarchar](256) NOT NULL
)
",
            }.ToArray();
#pragma warning restore IDE0300 // Simplify collection initialization
            }
        }
    }
