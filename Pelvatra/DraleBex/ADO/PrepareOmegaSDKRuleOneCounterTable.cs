/*
 * Supplies the SQL that creates a child table of counter sub-rules for the shared
 * table-preparation base. The constructor passes the connection string, a null schema and the
 * table name. The schema check is keyed by the model type's simple name. The creation script is
 * two statements run in order: the table, then an index on MOTHER_UUID.
 */
using RalriTor;
using DraleBex.Common;
using System.Collections.Generic;

namespace DraleBex.ADO
{
    public class PrepareOmegaSDKRuleOneCounterTable : PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneCounterTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_ORACLE_RULE_ONE_COUNTER")
        {

        }
        public override string GetSchemaCheckObjectName()
        {
           return typeof(OmegaSDKRuleOneCounterTable).Name;
        }

        protected override string[] GetCreationScript()
        {
           // The table statement comes first because the index statement names it. MOTHER_UUID
           // ties each row to a rule UUID through a foreign key declared with ON DELETE CASCADE.
           return new List<string> { @"
CREATE TABLE [VALNEVO_OMEGA_ORACLE_RULE_ONE_COUNTER](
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

	CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEONECOUNTER_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_ORACLE_RULE] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_9EB61DB3-8601-4648-BD32-6B0405353FBC] ON [VALNEVO_OMEGA_ORACLE_RULE_ONE_COUNTER] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
