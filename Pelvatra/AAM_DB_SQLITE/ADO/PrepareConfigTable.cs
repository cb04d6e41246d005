/*
 * Describes the SQLite table VALNEVO_AAM_CONFIGURATION, which holds one row per named key with its
 * value and an integer type, plus creation and modification audit columns and an MD5 checksum. The
 * constructor passes the connection string, a null schema and the table name to the shared base,
 * and the two overrides supply the model type name and the SQL statements.
 */
using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
    {
    /// <summary>
    /// Prepares everything about the ValneVo Agent Dashboard Configuration table hosted by a SQLITE database
    /// </summary>
    public class PrepareConfigTable : Common.PrepareSqlTables
        {
        /// <summary>
        /// The public constructor
        /// </summary>
        /// <param name="connectionString">THe SQL server connection string</param>
        public PrepareConfigTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_CONFIGURATION")
                {
                }

        //*****************************************************************************************************************
        public override string GetSchemaCheckObjectName()
            {
            // Returns "ConfigTable", the model's simple type name without its namespace, so
            // renaming that class changes this value.
            return typeof(ConfigTable).Name;
            }

        //*****************************************************************************************************************
        protected override string[] GetCreationScript()
        {
#pragma warning disable IDE0300 // Simplify collection initialization
            // The CREATE TABLE comes first and the index second, because the index refers to the
            // table. The unique index on KEY_NAME lets each key name appear only once, so
            // inserting a duplicate name fails. SQLite does not enforce declared lengths such as
            // nvarchar(256).
            return new List<string>
            {

//VALNEVO_AAM_CONFIGURATION

@"
CREATE TABLE [VALNEVO_AAM_CONFIGURATION](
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
	[KEY_TYPE] [int] NOT NULL
)
",

// Indexes
@"
CREATE UNIQUE INDEX [IX_KEY_NAME_D9E3A72C-41FC-4B31-BB2C-02B86EFB1044] ON [VALNEVO_AAM_CONFIGURATION] ([KEY_NAME] ASC)
",
            }.ToArray();
#pragma warning restore IDE0300 // Simplify collection initialization
            }
        }
    }
