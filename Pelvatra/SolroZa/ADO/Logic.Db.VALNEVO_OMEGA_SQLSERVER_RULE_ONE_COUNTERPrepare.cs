/*
 * Defines the VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER table for the shared table-preparation
 * base. It gives the base the table name, the name used by the schema check, and the SQL that
 * builds the table. Each row belongs to a row of VALNEVO_OMEGA_SQLSERVER_RULE through MOTHER_UUID.
 */
using SolroZa.Common;
using System.Collections.Generic;
using System.Linq;
using RalriTor;

namespace SolroZa.ADO
{
    public class PrepareOmegaSDKRuleOneCounterTable : PrepareSqlTables
    {

        /// <summary>
        /// No schema is passed, and the table name here must match the one in the CREATE TABLE
        /// script below.
        /// </summary>
        public PrepareOmegaSDKRuleOneCounterTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER")
        { }

        public override string GetSchemaCheckObjectName()
        {
            // The schema check uses the type name of OmegaSDKRuleOneCounterTable, not the SQL
            // table name.
            return typeof(OmegaSDKRuleOneCounterTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Two statements, run in this order, because the index needs the table to exist first.
            // ON DELETE CASCADE removes a rule's counter rows when the parent rule row is deleted.
            return new List<string>()
            {
@"
CREATE TABLE [VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER](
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

	CONSTRAINT [FK_ARGENTOMEGAFORSQLSERVER_OMEGASDKRULEONECOUNTER_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_SQLSERVER_RULE] ([UUID])
	ON DELETE CASCADE
)
"
,

@"
CREATE INDEX [MOTHER_UUID_5311C70F-1B4E-493C-8101-213B517053FC] ON [VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
