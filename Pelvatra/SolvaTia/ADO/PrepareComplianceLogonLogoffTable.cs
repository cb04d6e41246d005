/*
 * Defines the logon/logoff compliance audit table for the PrepareSqlTables base. It gives the
 * table name to the constructor, gives the model class name for the schema check, and returns a
 * two-statement script: CREATE TABLE, then an index on that table.
 */
using System.Collections.Generic;
using System.Linq;
using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;

namespace SolvaTia.ADO
{
    public class PrepareComplianceLogonLogoffTable : PrepareSqlTables
    {
        public PrepareComplianceLogonLogoffTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name returns only the short name ComplianceLogonLogoffTable.
            return typeof(ComplianceLogonLogoffTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> cmd = new List<string>();

            // This table holds a second time column, LOGOFF_EVENT_TIME_UTC, and an int
            // LOGON_STATUS_INT next to the shared columns. Error codes remain nvarchar text.
            cmd.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[USERNAME_VC256] [nvarchar](256) NULL,
	[CLIENT_MC_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_HOST_NAME_VC256] [nvarchar](256) NULL,
	[USER_SID_VC256] [nvarchar](256) NULL,
	[LOGON_ID_VC256] [nvarchar](256) NULL,
	[DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGON_TYPE_VC256] [nvarchar](256) NULL,
	[LOGON_PROCESS_VC256] [nvarchar](256) NULL,
	[AUTHENTICATION_PACKAGE_VC256] [nvarchar](256) NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[CALLER_LOGON_ID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[SOURCE_PORT_VC256] [nvarchar](256) NULL,
	[ERROR_CODE_VC256] [nvarchar](256) NULL,
	[ERROR_CODE_TEXT_VC256] [nvarchar](256) NULL,
	[LOGON_STATUS_INT] [int] NULL,
	[LOGOFF_EVENT_TIME_UTC] [datetime] NULL
)
");

            // Only EVENT_TIME_UTC is in the index, so a filter on LOGOFF_EVENT_TIME_UTC cannot use
            // it to seek, even within one machine.
            cmd.Add(@"
CREATE INDEX [IX_MACHINE_6825C2A1-71A7-46A8-B84D-9EF62D3620DA] ON [VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return cmd.ToArray();
        }
    }
}
