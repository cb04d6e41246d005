/*
 * Supplies the SQL that creates a child table of service sub-rules for the shared preparation
 * base. Each row is tied to the rule table through MOTHER_UUID.
 */
using RalriTor;
using DraleBex.Common;
using System.Collections.Generic;

namespace DraleBex.ADO
{
    public class PrepareOmegaSDKRuleOneServiceTable : PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneServiceTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE")
        {

        }
        public override string GetSchemaCheckObjectName()
        {
           // The schema check uses the model type's simple name, not the SQL table name.
           return typeof(OmegaSDKRuleOneServiceTable).Name;
        }

        protected override string[] GetCreationScript()
        {
           // The list holds two statements: the table, then the MOTHER_UUID index, which depends
           // on the table.
           return new List<string> { @"
CREATE TABLE [VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_ORACLE_RULE] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_7DA26C23-1733-4084-8106-F653806E3F91] ON [VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
