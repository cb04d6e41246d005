using ElreRen.Common;
using PelvatraOmega_DATA.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    /// <summary>
    /// Holds the Pelvatra Omega Baseline rules, one row per rule name.
    /// </summary>
    public class PrepareOmegaBaselineRuleTable : PrepareSqlTables
    {
        public PrepareOmegaBaselineRuleTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaBaselineRuleTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE](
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
	[DISCRIMINATOR] [nvarchar](128) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL
)
"
                ,
                @"
CREATE UNIQUE INDEX [IX_NAME_VALNEVO_OMEGA_BASELINE_RULE] ON [VALNEVO_OMEGA_BASELINE_RULE] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
