/*
 * Table builder for a rule table whose name the caller chooses, so this one class can create
 * several tables with identical columns, each checked against OmegaRuleTable.
 */
using ElreRen.Common;
using PelvatraOmega_DATA.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    /// <summary>
    /// Holds the rules of the baseline or of one product (sqlTable), one row per rule name.
    /// </summary>
    public class PrepareOmegaRuleTable : PrepareSqlTables
    {
        public PrepareOmegaRuleTable(string connectionString, string sqlTable)
            : base(connectionString, null, sqlTable)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Both statements take their names from FullSqlTable. The index name embeds it, so two
            // rule tables in one database get distinct index names, and each table's unique index
            // allows only one row per NAME.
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
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL
)
"
                ,
                $@"
CREATE UNIQUE INDEX [IX_NAME_{FullSqlTable}] ON [{FullSqlTable}] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
