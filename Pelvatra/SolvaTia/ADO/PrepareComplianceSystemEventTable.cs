/*
 * Creates the smallest of these audit tables, for system events, and its machine/time index
 * through the PrepareSqlTables overrides. The script's two statements must run in order.
 */
using System.Collections.Generic;
using System.Linq;
using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;

namespace SolvaTia.ADO
{
    public class PrepareComplianceSystemEventTable : PrepareSqlTables
    {
        public PrepareComplianceSystemEventTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // The schema-check name is the class name ComplianceSystemEventTable, read from the
            // type.
            return typeof(ComplianceSystemEventTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> cmd = new List<string>();

            // It has nine columns: the eight shared ones plus SYSTEM_EVENT_TYPE_VC256.
            cmd.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[SYSTEM_EVENT_TYPE_VC256] [nvarchar](256) NULL
)
");

            // The key is MACHINE_VC256 then EVENT_TIME_UTC, 520 bytes wide (512 + 8).
            cmd.Add(@"
CREATE INDEX [IX_MACHINE_2766E2BB-76AD-4372-A8F2-43D7311F6E97] ON [VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return cmd.ToArray();
        }
    }
}
