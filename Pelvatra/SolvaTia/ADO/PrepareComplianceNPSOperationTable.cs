/*
 * Supplies the network-policy-server compliance audit table through the PrepareSqlTables
 * overrides. The constructor fixes the table name, GetSchemaCheckObjectName returns the
 * ComplianceNPSOperationTable class name, and GetCreationScript returns the CREATE TABLE and then
 * the index that needs it. Running the script against a database where the table already exists
 * makes the first statement fail.
 */
using System.Collections.Generic;
using System.Linq;
using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;

namespace SolvaTia.ADO
{
    public class PrepareComplianceNPSOperationTable : PrepareSqlTables
    {
        public PrepareComplianceNPSOperationTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // The name comes from the model type by reflection, so it follows that class if it is
            // renamed.
            return typeof(ComplianceNPSOperationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> cmd = new List<string>();

            // The table has 40 columns: 8 shared and 32 specific. REMARKS, REASON and HELP_URL are
            // ntext, and the NAS IPv4 and IPv6 addresses are both plain nvarchar(256) text, so the
            // database checks neither address format.
            cmd.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[CALLER_CANONICAL_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[ACCOUNT_SID_VC256] [nvarchar](256) NULL,
	[CANONICAL_NAME_VC256] [nvarchar](256) NULL,
	[OS_VERSION_VC256] [nvarchar](256) NULL,
	[CALLED_STATION_VC256] [nvarchar](256) NULL,
	[CALLING_STATION_VC256] [nvarchar](256) NULL,
	[NAS_IPV4_ADDRESS_VC256] [nvarchar](256) NULL,
	[NAS_IPV6_ADDRESS_VC256] [nvarchar](256) NULL,
	[NAS_IDENTIFIER_VC256] [nvarchar](256) NULL,
	[NAS_PORT_TYPE_VC256] [nvarchar](256) NULL,
	[NAS_PORT_VC256] [nvarchar](256) NULL,
	[CLIENT_MC_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_HOST_NAME_VC256] [nvarchar](256) NULL,
	[REQUEST_POLICY_NAME_VC256] [nvarchar](256) NULL,
	[NETWORK_POLICY_NAME_VC256] [nvarchar](256) NULL,
	[AUTHENTICATION_PROVIDER_VC256] [nvarchar](256) NULL,
	[AUTHENTICATION_SERVER_VC256] [nvarchar](256) NULL,
	[AUTHENTICATION_TYPE_VC256] [nvarchar](256) NULL,
	[EAP_TYPE_VC256] [nvarchar](256) NULL,
	[ACCOUNT_SESSION_ID_VC256] [nvarchar](256) NULL,
	[RESULT_VC256] [nvarchar](256) NULL,
	[SESSION_IDENTIFIER_VC256] [nvarchar](256) NULL,
	[REASON_CODE_VC256] [nvarchar](256) NULL,
	[REASON_TX1024] [ntext] NULL,
	[EXTENDED_RESULT_VC256] [nvarchar](256) NULL,
	[HELP_URL_TX1024] [ntext] NULL,
	[SYSTEM_HEALTH_VLD_RESULT_VC256] [nvarchar](256) NULL,
	[QUARANTINE_GRACE_TIME_VC256] [nvarchar](256) NULL
)
");

            // The index on (MACHINE_VC256, EVENT_TIME_UTC) stays at 520 bytes (512 + 8) however
            // many other columns the table carries, because none of them are in the key.
            cmd.Add(@"
CREATE INDEX [IX_MACHINE_A8E9E478-C38F-4759-8FED-65FFD4F8461A] ON [VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return cmd.ToArray();
        }
    }
}
