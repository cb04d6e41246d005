/*
 * Builds the one-to-one device backup table for a VALNEVO_CMDBX_ENTITY row, sharing that row's
 * UUID, and hands it to the base class.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    public class PrepareIpDeviceBackupTable : PrepareSqlTables
    {
        public PrepareIpDeviceBackupTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP") { }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the model class name, which differs from the SQL table name passed to the
            // base constructor.
            return (typeof(IpDeviceBackupTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // The three command slots repeat the same six columns with suffixes 1 to 3, so adding
            // a fourth slot means adding a new set of columns here. In each slot, IGNORE_LINES and
            // SKIP_BEFORE_VALIDATOR are NOT NULL without defaults, so an insert must fill them
            // even when that slot's command is NULL. The SCP paths are ntext and have no
            // 256-character limit.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[IP_BACKUP_COMM_OPTION] [int] NOT NULL,
	[IP_BACKUP_SCP_SOURCE_PATH] [ntext] NULL,
	[IP_BACKUP_SCP_DESTINATION_PATH] [ntext] NULL,
	[IP_BACKUP_SCP_APPEND_DATETIME_SUFIX] [bit] NOT NULL,
	[IP_BACKUP_SCP_TEST_CHANGE] [bit] NOT NULL,
	[IP_BACKUP_KEEP_LAST_VERSIONS] [int] NULL,
	[IP_BACKUP_COMMAND_1] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_TIMEOUT_1] [int] NULL,
	[IP_BACKUP_IGNORE_LINES_1] [int] NOT NULL,
	[IP_BACKUP_VALIDATOR_1] [nvarchar](256) NULL,
	[IP_BACKUP_SKIP_BEFORE_VALIDATOR_1] [bit] NOT NULL,
	[IP_BACKUP_IGNORE_LINE_PATTERN_1] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_2] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_TIMEOUT_2] [int] NULL,
	[IP_BACKUP_IGNORE_LINES_2] [int] NOT NULL,
	[IP_BACKUP_VALIDATOR_2] [nvarchar](256) NULL,
	[IP_BACKUP_SKIP_BEFORE_VALIDATOR_2] [bit] NOT NULL,
	[IP_BACKUP_IGNORE_LINE_PATTERN_2] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_3] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_TIMEOUT_3] [int] NULL,
	[IP_BACKUP_IGNORE_LINES_3] [int] NOT NULL,
	[IP_BACKUP_VALIDATOR_3] [nvarchar](256) NULL,
	[IP_BACKUP_SKIP_BEFORE_VALIDATOR_3] [bit] NOT NULL,
	[IP_BACKUP_IGNORE_LINE_PATTERN_3] [nvarchar](256) NULL,

	CONSTRAINT [FK_WELVOTO_IPDEVICEBACKUP_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}.ToArray();
        }
    }
}
