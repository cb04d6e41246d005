/*
 * Builds the host-session compliance audit table through the PrepareSqlTables overrides. It
 * returns a CREATE TABLE and then a CREATE INDEX that depends on it, and names
 * ComplianceHostSessionTable for the schema check.
 */
using System.Collections.Generic;
using System.Linq;
using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;

namespace SolvaTia.ADO
{
    public class PrepareComplianceHostSessionTable : PrepareSqlTables
    {
        public PrepareComplianceHostSessionTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(ComplianceHostSessionTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> cmd = new List<string>();

            // This is a narrow table: six session columns after the eight shared ones, all of them
            // nullable nvarchar(256).
            cmd.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[USER_NAME_VC256] [nvarchar](256) NULL,
	[DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGON_ID_VC256] [nvarchar](256) NULL,
	[SESSION_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_ADDRESS_VC256] [nvarchar](256) NULL
)
");

            // The same (MACHINE_VC256, EVENT_TIME_UTC) key is used here as in the sibling tables,
            // so queries by machine and time follow one pattern across all of them.
            cmd.Add(@"
CREATE INDEX [IX_MACHINE_C7639980-D9BC-4E4D-82E2-232FDB2E93FF] ON [VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return cmd.ToArray();
        }
    }
}
