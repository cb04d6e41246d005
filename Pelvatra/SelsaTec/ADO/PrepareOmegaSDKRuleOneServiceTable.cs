/*
 * Supplies the script for the table of services attached to a rule: the table first, then an index
 * on MOTHER_UUID, which cannot be built before its table exists. The foreign key needs the rule
 * table to exist already.
 */
using System.Collections.Generic;
using RalriTor;
using SelsaTec.Common;

namespace SelsaTec.ADO
{
    public class PrepareOmegaSDKRuleOneServiceTable : PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneServiceTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRuleOneServiceTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Deleting a rule cascades to its service rows. USE_REGEXP and USE_MACRO are NOT NULL,
            // so every insert must set both flags.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORACTIVEDIRECTORY_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_3EA15B38-E3DA-4FC1-9F54-A52BD9E480D5] ON [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
