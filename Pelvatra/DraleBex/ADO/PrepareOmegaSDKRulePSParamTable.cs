/*
 * Supplies the SQL that creates a parameter child table, linked to the rule table by MOTHER_UUID.
 * Each row holds NAME, TYPE and a VALUE of up to 1024 characters.
 */
using RalriTor;
using DraleBex.Common;
using System.Collections.Generic;

namespace DraleBex.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM")
        {

        }
        public override string GetSchemaCheckObjectName()
        {
           return typeof(OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
           // The index statement must follow the table it names. The foreign key declares that
           // deleting a rule cascades to its parameter rows.
           return new List<string> { @"
CREATE TABLE [VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_ORACLE_RULE] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_E54EFFBA-DD8C-484E-856F-5D6958EBBE2B] ON [VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
