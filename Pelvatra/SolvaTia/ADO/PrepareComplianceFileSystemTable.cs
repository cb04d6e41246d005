/*
 * Supplies the table name, a schema-check name and the SQL that creates the file-system compliance
 * audit table and its index, as overrides for the PrepareSqlTables base. The constructor hands the
 * base the connection string, a null second argument and the table name. GetCreationScript returns
 * two statements in a fixed order: the CREATE INDEX names the table that the first statement
 * makes, so it must run after it.
 */
using System.Collections.Generic;
using System.Linq;
using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;

namespace SolvaTia.ADO
{
    public class PrepareComplianceFileSystemTable : PrepareSqlTables
    {
        public PrepareComplianceFileSystemTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the bare class name ComplianceFileSystemTable, with no
            // namespace, so renaming that model class changes the returned string.
            return typeof(ComplianceFileSystemTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> cmd = new List<string>();

            // Only UUID (the primary key) and MACHINE_VC256 are NOT NULL, so a row needs just
            // those two values and may leave every other column empty.
            cmd.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[OBJECT_SERVER_VC256] [nvarchar](256) NULL,
	[OPERATION_TYPE_VC256] [nvarchar](256) NULL,
	[OBJECT_TYPE_VC256] [nvarchar](256) NULL,
	[OBJECT_NAME_VC256] [nvarchar](256) NULL,
	[HANDLE_ID_VC256] [nvarchar](256) NULL,
	[OPERATION_ID_VC256] [nvarchar](256) NULL,
	[PRIMARY_USER_NAME_VC256] [nvarchar](256) NULL,
	[PRIMARY_DOMAIN_VC256] [nvarchar](256) NULL,
	[PRIMARY_LOGIN_ID_VC256] [nvarchar](256) NULL,
	[CLIENT_USER_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_DOMAIN_VC256] [nvarchar](256) NULL,
	[CLIENT_LOGIN_ID_VC256] [nvarchar](256) NULL,
	[RESTRICTED_SID_COUNT_VC256] [nvarchar](256) NULL,
	[ACCESSES_TX1024] [ntext] NULL,
	[PROCESS_ID_VC256] [nvarchar](256) NULL,
	[PROCESS_NAME_VC256] [nvarchar](256) NULL,
	[PRIVILEGES_VC256] [nvarchar](256) NULL,
	[TRANSACTION_ID_VC256] [nvarchar](256) NULL,
	[CLIENT_MC_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_HOST_NAME_VC256] [nvarchar](256) NULL,
	[ACCESS_MASK_VC256] [nvarchar](256) NULL
)
");

            // The composite key sorts by MACHINE_VC256 first, then EVENT_TIME_UTC. Its width is
            // 256 nvarchar characters at 2 bytes each (512 bytes) plus 8 bytes for datetime, 520
            // bytes in all.
            cmd.Add(@"
CREATE INDEX [IX_MACHINE_1590212B-1EEB-4AFC-AA3D-D939232D65F4] ON [VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return cmd.ToArray();
        }
    }
}
