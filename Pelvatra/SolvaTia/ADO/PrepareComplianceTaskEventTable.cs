/*
 * Supplies the task-event compliance audit table through the PrepareSqlTables overrides: the table
 * name in the constructor, the ComplianceTaskEventTable class name for the schema check, and a
 * script that creates the table and then its index.
 */
using System.Collections.Generic;
using System.Linq;
using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;

namespace SolvaTia.ADO
{
    public class PrepareComplianceTaskEventTable : PrepareSqlTables
    {
        public PrepareComplianceTaskEventTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the short model class name, without a namespace.
            return typeof(ComplianceTaskEventTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> cmd = new List<string>();

            // DATE_VC256 and TIME_VC256 are free text, separate from EVENT_TIME_UTC, so the
            // database neither parses them nor indexes them. FILE_NAME and COMMAND each allow 1024
            // characters.
            cmd.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT](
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
	[TASK_NAME_VC256] [nvarchar](256) NULL,
	[TASK_CONTENT_TX1024] [ntext] NULL,
	[FILE_NAME_VC1024] [nvarchar](1024) NULL,
	[COMMAND_VC1024] [nvarchar](1024) NULL,
	[TRIGGER_VC256] [nvarchar](256) NULL,
	[DATE_VC256] [nvarchar](256) NULL,
	[TIME_VC256] [nvarchar](256) NULL,
	[FLAGS_VC256] [nvarchar](256) NULL,
	[TARGET_USER_VC256] [nvarchar](256) NULL
)
");

            // This index covers only the shared machine and event-time columns, not the task's own
            // date or time text.
            cmd.Add(@"
CREATE INDEX [IX_MACHINE_437A1E21-A74C-44A7-802B-573D582EA358] ON [VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return cmd.ToArray();
        }
    }
}
