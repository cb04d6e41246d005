/*
 * Builds the one-to-one SNMP settings table, keyed by the owning VALNEVO_CMDBX_ENTITY row's UUID.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    public class PrepareEntitySnmpTable : PrepareSqlTables
    {
        public PrepareEntitySnmpTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_SNMP_PARAMS") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntitySnmpTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // SNMP_NOT_USE_DOT1DBASEBRIDGEPORT is NOT NULL with no default, so it must be set on
            // insert. SNMP_SUPPORT_RFC2233 is a nullable bit, so readers must handle three states:
            // 1, 0 and NULL. Deleting the entity removes this row.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_SNMP_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[SYSOBJECTID] [nvarchar](256) NULL,
	[HOSTING] [nvarchar](256) NULL,
	[SNMP_DEFAULT_CONTEXT_NAME] [nvarchar](256) NULL,
	[SNMP_ARP_TABLE_IP_OID] [nvarchar](256) NULL,
	[SNMP_ARP_TABLE_MAC_OID] [nvarchar](256) NULL,
	[SNMP_NOT_USE_DOT1DBASEBRIDGEPORT] [bit] NOT NULL,
	[SNMP_SUPPORT_RFC2233] [bit] NULL,

	CONSTRAINT [FK_WELVOTO_ENTITYSNMP_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}.ToArray();
        }
    }
}
