/*
 * Supplies the table name, the schema-check name and the creation SQL for the group-management
 * compliance audit table. The returned script is a CREATE TABLE followed by a CREATE INDEX on that
 * table, so the table must not exist yet and the first statement must succeed before the second
 * can.
 */
using System.Collections.Generic;
using System.Linq;
using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;

namespace SolvaTia.ADO
{
    public class PrepareComplianceGroupManagementTable : PrepareSqlTables
    {
        public PrepareComplianceGroupManagementTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields the unqualified model class name ComplianceGroupManagementTable through
            // reflection on the type, not a literal.
            return typeof(ComplianceGroupManagementTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> cmd = new List<string>();

            // The first eight columns match the other compliance audit tables beside this class.
            // The group-specific fields follow, and the three attribute text columns use ntext.
            cmd.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[GROUP_MGMT_TYPE_VC256] [nvarchar](256) NULL,
	[GROUP_TYPE_VC256] [nvarchar](256) NULL,
	[GROUP_SCOPE_VC256] [nvarchar](256) NULL,
	[PRIVILEGES_VC256] [nvarchar](256) NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[ACCOUNT_SID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[CALLER_LOGON_ID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[SAM_ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[SID_HISTORY_VC256] [nvarchar](256) NULL,
	[LOGON_HOURS_VC256] [nvarchar](256) NULL,
	[MEMBER_NAME_VC256] [nvarchar](256) NULL,
	[MEMBER_SID_VC256] [nvarchar](256) NULL,
	[ATTRIBUTES_TEXT_TX1024] [ntext] NULL,
	[ATTRIBUTES_NEW_VALUE_TX1024] [ntext] NULL,
	[ATTRIBUTES_OLD_VALUE_TX1024] [ntext] NULL
)
");

            // The index puts all rows of one machine together in EVENT_TIME_UTC order, which
            // serves lookups that filter on machine and range over time.
            cmd.Add(@"
CREATE INDEX [IX_MACHINE_92BA593B-AA16-49EF-8A51-DFF02C5124A8] ON [VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return cmd.ToArray();
        }
    }
}
