/*
 * Supplies the SQL that creates a query-parameter child table for the shared preparation base.
 * Each row holds a name, a type, a value of up to 256 characters and an integer DIRECTION, and
 * belongs to one rule through MOTHER_UUID.
 */
using RalriTor;
using PelvatraOmegaforOracle_DATA.Models;
using DraleBex.Common;
using System.Collections.Generic;

namespace DraleBex.ADO
{
    public class PrepareOmegaSDKRuleQueryParamTable : PrepareSqlTables
    {
        public PrepareOmegaSDKRuleQueryParamTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM")
        {

        }
        /// <summary>
        /// Qualified with its namespace so the name resolves to the model in
        /// PelvatraOmegaforOracle_DATA.Models rather than a same-named type from the other imports.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
           return typeof(PelvatraOmegaforOracle_DATA.Models.OmegaSDKRuleQueryParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
           // Returns two statements, the table and then the index, so the index never comes before
           // the table it references. Deleting a rule is declared to cascade to these rows.
           return new List<string> { @"
CREATE TABLE [VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](256) NULL,
	[DIRECTION] [int] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEQUERYPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_ORACLE_RULE] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_16C72625-7180-46E6-9D5C-6EA49878BD12] ON [VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
