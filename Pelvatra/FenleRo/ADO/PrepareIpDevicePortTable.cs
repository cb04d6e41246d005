/*
 * Builds the port table, with many rows per VALNEVO_CMDBX_ENTITY row and an index on MOTHER_UUID,
 * for the base class to create.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    public class PrepareIpDevicePortTable : PrepareSqlTables
    {
        public PrepareIpDevicePortTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_DEVICE_PORT") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(IpDevicePortTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // IGNORE_FLAG is the only NOT NULL column besides the keys and has no default, so each
            // insert must set it; IS_WAN_PORT is a nullable bit. IFINDEX and PORT are stored as
            // text, while LINE_SPEED and TIER are int, and DESCRIPTION is ntext with no
            // 256-character limit.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_PORT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[IFINDEX] [nvarchar](256) NULL,
	[PORT] [nvarchar](256) NULL,
	[MAC_ADDRESS] [nvarchar](256) NULL,
	[IFDESC] [nvarchar](256) NULL,
	[IFNAME] [nvarchar](256) NULL,
	[IFALIAS] [nvarchar](256) NULL,
	[LINE_SPEED] [int] NULL,
	[VLAN] [nvarchar](256) NULL,
	[TYPE] [nvarchar](256) NULL,
	[TIER] [int] NULL,
	[TAG_1] [nvarchar](256) NULL,
	[TAG_2] [nvarchar](256) NULL,
	[TAG_3] [nvarchar](256) NULL,
	[IGNORE_FLAG] [bit] NOT NULL,
	[IS_WAN_PORT] [bit] NULL,
	[DESCRIPTION] [ntext] NULL,

	CONSTRAINT [FK_WELVOTO_IPDEVICEPORT_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
", @"
CREATE INDEX [MOTHER_UUID_4AA79198-E19E-47F5-A197-E690B8FD63DA] ON [VALNEVO_CMDBX_ENTITY_DEVICE_PORT] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
