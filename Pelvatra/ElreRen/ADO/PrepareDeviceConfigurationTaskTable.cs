/*
 * Declares the schema for VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK, the table that
 * VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE references, so this script must run before that
 * one. The constructor hands the table name to PrepareSqlTables, and GetCreationScript returns the
 * table statement followed by its index.
 */
using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    public class PrepareDeviceConfigurationTaskTable : 
                        PrepareSqlTables
    {
                
        public PrepareDeviceConfigurationTaskTable(string connectionString)
            : base( connectionString, null, "VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof( DeviceConfigurationTaskTable ).Name;
        }
        
        protected override string[] GetCreationScript()
        {
            // The MACHINE index is not unique, so several rows can share one machine name. STATUS
            // is a nullable bit and may hold NULL as well as 0 and 1.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[LASTRUNTIME] [datetime] NULL,
	[RELATOR] [nvarchar](256) NULL,
	[STATUS] [bit] NULL,
	[BACKUP_COMMAND_1] [ntext] NULL,
	[CONFIG_SIZE_1] [int] NULL,
	[BACKUP_COMMAND_2] [ntext] NULL,
	[CONFIG_SIZE_2] [int] NULL,
	[BACKUP_COMMAND_3] [ntext] NULL,
	[CONFIG_SIZE_3] [int] NULL
)
",
@"
CREATE INDEX [IX_NAME_CEE13737-7F6F-4C29-8C6C-DF9B497903D9] ON [VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK] ([MACHINE] ASC)
",


            }.ToArray();
        }

    }
}
