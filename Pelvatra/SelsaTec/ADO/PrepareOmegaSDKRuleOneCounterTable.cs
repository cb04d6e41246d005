/*
 * Supplies the SQL Server script for the per-rule counter table as two statements run in order:
 * the table, then an index on its parent key. Each row belongs to one rule row through
 * MOTHER_UUID, so the rule table must exist before this script runs.
 */
using System.Collections.Generic;
using RalriTor;
using SelsaTec.Common;

namespace SelsaTec.ADO
{
    public class PrepareOmegaSDKRuleOneCounterTable : PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneCounterTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER")
        {
        }

        /// <summary>
        /// Gives only the simple type name of OmegaSDKRuleOneCounterTable, without its namespace.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRuleOneCounterTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ON DELETE CASCADE removes a rule's counter rows when the rule row is deleted. The
            // MOTHER_UUID index serves lookups of all the rows for one rule.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[SUBRULE_TYPE] [int] NOT NULL,
	[FORMULA] [ntext] NULL,
	[PERF_OBJECT] [nvarchar](256) NULL,
	[PERF_COUNTER] [nvarchar](256) NULL,
	[PERF_INSTANCE_INCLUDE] [bit] NOT NULL,
	[PERF_INSTANCE] [nvarchar](256) NULL,
	[INSTANCE_USE_REGEXP] [bit] NOT NULL,
	[ALGORITHM] [int] NOT NULL,
	[CALCULATION] [int] NOT NULL,
	[DELTA_INTERVAL] [int] NULL,
	[SCALE] [int] NULL,
	[COMPARE] [int] NOT NULL,
	[VALUE_1] [int] NULL,
	[VALUE_2] [int] NULL,
	[VAR_NAME] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORACTIVEDIRECTORY_OMEGASDKRULEONECOUNTER_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_24F9F3E9-C515-4ED4-B44B-036FD3FD5362] ON [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
