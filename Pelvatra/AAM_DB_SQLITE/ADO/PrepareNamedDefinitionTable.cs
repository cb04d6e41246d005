/*
 * Builds one schema for whatever table name it is given: a create statement and a unique NAME
 * index, both named from FullSqlTable. The schema check always uses MacroUserTable, whichever
 * table is being prepared.
 */
using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    /// <summary>
    /// Prepares a table of named definitions (sqlTable) that no other class prepares: the
    /// alert, email, service and SMS macros. They have the columns of
    /// VALNEVO_AAM_MACRO_USER, so they are checked against MacroUserTable.
    /// </summary>
    public class PrepareNamedDefinitionTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// sqlTable becomes the base class's table name, from which FullSqlTable comes. If
        /// FullSqlTable is VALNEVO_AAM_MACRO_SMS, the index is named IX_NAME_VALNEVO_AAM_MACRO_SMS.
        /// </summary>
        public PrepareNamedDefinitionTable(string connectionString, string sqlTable)
            : base(connectionString, null, sqlTable)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(MacroUserTable).Name;
        }

        /// <summary>
        /// The CREATE_ and MODIFY_ columns hold the record header and the LOCK_ columns the record
        /// lock. CREATE_TIME_UTC, MODIFY_TIME_UTC, MD5_CHECKSUM, NAME and BUNDLED are NOT NULL, so
        /// every insert must supply them.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                $@"
CREATE TABLE [{FullSqlTable}](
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
                $@"
CREATE UNIQUE INDEX [IX_NAME_{FullSqlTable}] ON [{FullSqlTable}] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
