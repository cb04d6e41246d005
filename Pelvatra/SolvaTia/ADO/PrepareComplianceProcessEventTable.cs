/*
 * Builds the process-event compliance audit table through the PrepareSqlTables overrides. It names
 * the table in the constructor, reports ComplianceProcessEventTable for the schema check, and
 * returns CREATE TABLE and then CREATE INDEX.
 */
using System.Collections.Generic;
using System.Linq;
using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;

namespace SolvaTia.ADO
{
    public class PrepareComplianceProcessEventTable : PrepareSqlTables
    {
        public PrepareComplianceProcessEventTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(ComplianceProcessEventTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> cmd = new List<string>();

            // IMAGE_FILE_NAME_VC1024 is wider than the other text columns: up to 1024 characters,
            // or 2048 bytes. The process IDs are kept as nvarchar text.
            cmd.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGON_ID_VC256] [nvarchar](256) NULL,
	[PROCESS_ID_VC256] [nvarchar](256) NULL,
	[CREATOR_PROCESS_ID_VC256] [nvarchar](256) NULL,
	[IMAGE_FILE_NAME_VC1024] [nvarchar](1024) NULL,
	[TOKEN_ELEVATION_TYPE_VC256] [nvarchar](256) NULL,
	[EXIT_STATUS_VC256] [nvarchar](256) NULL
)
");

            // The image path is not in the index key; lookups go through machine and then event
            // time.
            cmd.Add(@"
CREATE INDEX [IX_MACHINE_2FF59CAC-D926-419A-8B99-57D76466775C] ON [VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return cmd.ToArray();
        }
    }
}
