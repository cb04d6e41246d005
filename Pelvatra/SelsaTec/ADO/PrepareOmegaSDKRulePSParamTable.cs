/*
 * Supplies the script for the table holding a rule's named parameters, each with an int TYPE and a
 * value of up to 1024 characters. The statements run table first, then the MOTHER_UUID index.
 */
using System.Collections.Generic;
using RalriTor;
using SelsaTec.Common;

namespace SelsaTec.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key requires the rule table to exist first, and deleting a rule deletes
            // its parameter rows with it.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORACTIVEDIRECTORY_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_0A2CFE52-D3C8-4CB4-90A1-95D74742AB3C] ON [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
