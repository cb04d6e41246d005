/*
 * Creates the policy-change compliance audit table and its machine/time index for the
 * PrepareSqlTables base. Its three overrides give the table name, the model class name for the
 * schema check, and the ordered creation statements.
 */
using System.Collections.Generic;
using System.Linq;
using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;

namespace SolvaTia.ADO
{
    public class PrepareCompliancePolicyChangeTable : PrepareSqlTables
    {
        public PrepareCompliancePolicyChangeTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "CompliancePolicyChangeTable" as taken from typeof(...).Name, without a
            // namespace.
            return typeof(CompliancePolicyChangeTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> cmd = new List<string>();

            // Password and lockout settings are nvarchar text, so SQL comparisons on them are by
            // string. For example, '10' sorts before '9', so LOCKOUT_THRESHOLD_VC256 needs a cast
            // before any numeric range test.
            cmd.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[CALLER_LOGON_ID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[PRIVILEGES_VC256] [nvarchar](256) NULL,
	[MIN_PASSWORD_AGE_VC256] [nvarchar](256) NULL,
	[MAX_PASSWORD_AGE_VC256] [nvarchar](256) NULL,
	[FORCE_LOGOFF_VC256] [nvarchar](256) NULL,
	[LOCKOUT_THRESHOLD_VC256] [nvarchar](256) NULL,
	[LOCKOUT_OBSERV_WINDOW_VC256] [nvarchar](256) NULL,
	[LOCKOUT_DURATION_VC256] [nvarchar](256) NULL,
	[PASSWORD_PROP_VC256] [nvarchar](256) NULL,
	[MIN_PASSWORD_LENGTH_VC256] [nvarchar](256) NULL,
	[PASSWORD_HIST_LENGTH_VC256] [nvarchar](256) NULL,
	[MACH_ACCOUNT_QUOTA_VC256] [nvarchar](256) NULL,
	[MIXED_DOMAIN_MODE_VC256] [nvarchar](256) NULL,
	[DOMAIN_BEHAV_VERSION_VC256] [nvarchar](256) NULL,
	[OEM_INFO_VC256] [nvarchar](256) NULL,
	[MODIFIED_PROPS_TX1024] [ntext] NULL
)
");

            // The index statement runs second because it names this table, which exists only after
            // the first statement.
            cmd.Add(@"
CREATE INDEX [IX_MACHINE_293DBCDE-8617-4FAC-B401-CF025F489A96] ON [VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return cmd.ToArray();
        }
    }
}
