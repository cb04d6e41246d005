/*
 * Builds the neighbor table, with many rows per VALNEVO_CMDBX_ENTITY row and an index on the owner
 * key, for the base class to create.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    public class PrepareIpDeviceNeighborTable : PrepareSqlTables
    {
        public PrepareIpDeviceNeighborTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(IpDeviceNeighborTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // Every neighbor field is a nullable nvarchar(256), LOCAL_IFINDEX included, so that
            // value is stored as text rather than as a number. Nothing is unique per owner, so
            // duplicate neighbors are accepted, and deleting the entity deletes its neighbors.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NEIGHBOR_SYSNAME] [nvarchar](256) NULL,
	[NEIGHBOR_MAC_ADDRESS] [nvarchar](256) NULL,
	[NEIGHBOR_IP_ADDRESS] [nvarchar](256) NULL,
	[NEIGHBOR_PORT_NAME] [nvarchar](256) NULL,
	[LOCAL_IFINDEX] [nvarchar](256) NULL,
	[NEIGHBOR_POLLING_METHOD] [nvarchar](256) NULL,

	CONSTRAINT [FK_WELVOTO_IPDEVICENEIGHBOR_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
", @"
CREATE INDEX [MOTHER_UUID_8D6D0728-E162-4C51-B62E-DC6CE656C6F3] ON [VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
