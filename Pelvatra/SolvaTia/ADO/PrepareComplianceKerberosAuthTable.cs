/*
 * Creates the Kerberos-authentication compliance audit table and its machine/time index through
 * the PrepareSqlTables overrides. GetSchemaCheckObjectName reports the model class name, and
 * GetCreationScript returns the table statement first because the index statement refers to it.
 */
using System.Collections.Generic;
using System.Linq;
using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;

namespace SolvaTia.ADO
{
    public class PrepareComplianceKerberosAuthTable : PrepareSqlTables
    {
        public PrepareComplianceKerberosAuthTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(ComplianceKerberosAuthTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> cmd = new List<string>();

            // CLIENT_PORT_VC256 and RESULT_CODE_VC256 are stored as nvarchar text, not int. The
            // database keeps whatever text arrives, up to 256 characters, and does not check that
            // it is a number.
            cmd.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[USERNAME_VC256] [nvarchar](256) NULL,
	[REALM_NAME_VC256] [nvarchar](256) NULL,
	[USER_ID_VC256] [nvarchar](256) NULL,
	[SERVICE_NAME_VC256] [nvarchar](256) NULL,
	[SERVICE_ID_VC256] [nvarchar](256) NULL,
	[CLIENT_HOSTNAME_VC256] [nvarchar](256) NULL,
	[CLIENT_ADDRESS_VC256] [nvarchar](256) NULL,
	[CLIENT_PORT_VC256] [nvarchar](256) NULL,
	[TICKET_OPTIONS_VC256] [nvarchar](256) NULL,
	[RESULT_CODE_VC256] [nvarchar](256) NULL,
	[RESULT_CODE_TEXT_VC256] [nvarchar](256) NULL,
	[ENCRYPTION_TYPE_VC256] [nvarchar](256) NULL,
	[PRE_AUTH_TYPE_VC256] [nvarchar](256) NULL,
	[CERT_ISSUER_VC256] [nvarchar](256) NULL,
	[CERT_SN_VC256] [nvarchar](256) NULL,
	[CERT_THUMBPRINT_VC256] [nvarchar](256) NULL
)
");

            // The index key is 520 bytes: 512 for nvarchar(256) plus 8 for datetime. Certificate
            // and ticket columns are not in it.
            cmd.Add(@"
CREATE INDEX [IX_MACHINE_ECE742B8-7D73-4CFE-BFBD-B8232DCA3B65] ON [VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return cmd.ToArray();
        }
    }
}
