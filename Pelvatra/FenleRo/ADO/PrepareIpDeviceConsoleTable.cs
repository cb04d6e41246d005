/*
 * Builds the one-to-one device console table for a VALNEVO_CMDBX_ENTITY row, keyed by that row's
 * UUID, for the base class to create.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    public class PrepareIpDeviceConsoleTable : PrepareSqlTables
    {
        public PrepareIpDeviceConsoleTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_DEVICE_CONSOLE") { }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the model class name rather than the SQL table name.
            return (typeof(IpDeviceConsoleTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // IP_CONSOLE_COMM_OPTION, IP_CONSOLE_LOGON_OPTION, IP_CONSOLE_SSH_TIMEOUT,
            // IP_CONSOLE_REQUIRE_ELEVATE and IP_CONSOLE_DISMISS_BANNER are required and have no
            // defaults, so every insert must set them; all other columns may be NULL. The
            // SHOW_MAC_ADDRESS and SHOW_ARP commands each have two int *_COLUMN values stored
            // beside them, and no constraint ties those values to a command being set.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_CONSOLE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[IP_CONSOLE_COMM_OPTION] [int] NOT NULL,
	[IP_CONSOLE_PORT] [int] NULL,
	[IP_CONSOLE_LOGON_OPTION] [int] NOT NULL,
	[IP_CONSOLE_STEP_TIMEOUT] [int] NULL,
	[IP_CONSOLE_SSH_TIMEOUT] [int] NOT NULL,
	[IP_CONSOLE_PPK] [nvarchar](256) NULL,
	[IP_CONSOLE_PLINK_OTHER_PARAMETERS] [nvarchar](256) NULL,
	[IP_CONSOLE_LOGON_PROMPT] [nvarchar](256) NULL,
	[IP_CONSOLE_PASSWORD_PROMPT] [nvarchar](256) NULL,
	[IP_CONSOLE_REQUIRE_ELEVATE] [bit] NOT NULL,
	[IP_CONSOLE_ELEVATE_COMMAND] [nvarchar](256) NULL,
	[IP_CONSOLE_TERMINAL_COMMAND] [nvarchar](256) NULL,
	[IP_CONSOLE_ELEVATE_PASSWORD] [nvarchar](256) NULL,
	[IP_CONSOLE_DISMISS_BANNER] [bit] NOT NULL,
	[IP_CONSOLE_SHOW_MAC_ADDRESS] [nvarchar](256) NULL,
	[IP_CONSOLE_SHOW_MAC_ADDRESS_MAC_COLUMN] [int] NULL,
	[IP_CONSOLE_SHOW_MAC_ADDRESS_PORT_COLUMN] [int] NULL,
	[IP_CONSOLE_SHOW_ARP] [nvarchar](256) NULL,
	[IP_CONSOLE_SHOW_ARP_MAC_COLUMN] [int] NULL,
	[IP_CONSOLE_SHOW_ARP_IP_COLUMN] [int] NULL,
	[IP_CONSOLE_TERMINAL_PROMPT] [nvarchar](256) NULL,

	CONSTRAINT [FK_WELVOTO_IPDEVICECONSOLE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}.ToArray();
        }
    }
}
