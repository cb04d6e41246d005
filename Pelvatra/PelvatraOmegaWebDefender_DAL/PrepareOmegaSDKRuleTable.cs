/*
 * Creates and checks the SQLite table that stores every WebDefender rule kind. The constructor
 * names the table, GetCreationScript supplies its statements, and TestSqlTable runs the base class
 * creation. When the table already exists, TestSqlTable compares its columns with the
 * OmegaSDKRuleTable model.
 */
using System.Collections.Generic;
using PelvatraOmegaWebDefender_DATA;
using RalriTor;
using RalriTor.SQLITE;

namespace PelvatraOmegaWebDefender_DAL
{
    /// <summary>
    /// The one table of every WebDefender rule kind, told apart by DISCRIMINATOR.
    /// </summary>
    public class PrepareOmegaSDKRuleTable : PrepareSqlTables
    {
        public PrepareOmegaSDKRuleTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_WEBDEFENDER_RULE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Taken from the model class name, so renaming OmegaSDKRuleTable changes the object
            // name the schema check uses.
            return typeof(PelvatraOmegaWebDefender_DATA.Models.OmegaSDKRuleTable).Name;
        }

        /// <summary>
        /// Creates the table when it is missing; an existing one must have every column of the
        /// data model.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // The callback is optional; when it is null, no progress is reported.
            updateProgressMessage?.Invoke($"Prepared SQL table: {FullSqlTable}");
            List<ColumnInfo> colList;
            if (!CreateTable(out colList, false, false))
                return false;
            // A null column list leaves nothing to compare, so the check passes without opening a
            // context.
            if (colList == null)
                return true;
            // The using block disposes the context once the column check returns.
            using (var dataContext = new PelvatraOmegaWebDefender_DataContext(connectionString, false))
                return CheckTableStructure(dataContext, colList);
        }

        protected override string[] GetCreationScript()
        {
            // Two statements: the table first, then a unique index on NAME, which needs the table
            // to exist. The index allows one rule per name across all kinds, which GetRuleByName
            // relies on when it returns a single rule.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_WEBDEFENDER_RULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NULL,
	[DISCRIMINATOR] [nvarchar](128) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](1024) NULL,
	[FOLDER_UUID] [uniqueidentifier] NOT NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SITE] [nvarchar](256) NULL,
	[APP_POOL] [nvarchar](256) NULL,
	[URL] [nvarchar](1024) NULL,
	[SERVER] [nvarchar](256) NULL,
	[THRESHOLD] [int] NULL,
	[KEYWORDS] [nvarchar](1024) NULL,
	[PERF_OBJECT] [nvarchar](256) NULL,
	[PERF_COUNTER] [nvarchar](256) NULL,
	[PERF_INSTANCE] [nvarchar](256) NULL,
	[COMPARE] [int] NULL,
	[VALUE_1] [float] NULL,
	[VALUE_2] [float] NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME_5B0E7C52-3F1A-4D7B-9C58-2E6A1D4F8B93] ON [VALNEVO_OMEGA_WEBDEFENDER_RULE] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
