/*
 * Declares the SQL Server schema for VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE as a
 * PrepareSqlTables subclass. The constructor passes the table name to the base class,
 * GetSchemaCheckObjectName supplies the model type's name, and GetCreationScript returns the
 * statements that build the table and its two indexes. Rows point at
 * VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK through MOTHER_UUID, so the script from
 * PrepareDeviceConfigurationTaskTable has to run first.
 */
using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    public class PrepareDeviceConfigurationExecJobTable : 
                        PrepareSqlTables
    {
                
        public PrepareDeviceConfigurationExecJobTable(string connectionString)
            : base( connectionString, null, "VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name yields the bare class name without its namespace, so renaming
            // DeviceConfigurationExecJobTable changes the string returned here.
            return typeof( DeviceConfigurationExecJobTable ).Name;
        }
        
        protected override string[] GetCreationScript()
        {
            // Both CREATE INDEX entries name the table, so they fail unless the CREATE TABLE entry
            // has already run. ON DELETE CASCADE means that deleting a task row also deletes its
            // rows here.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[EXECUTETIME] [datetime] NOT NULL,
	[EXECUTOR] [nvarchar](256) NULL,
	[STATUS] [bit] NOT NULL,
	[BACKUP_COMMAND_1] [ntext] NULL,
	[CHANGED_1] [bit] NULL,
	[BACKUP_COMMAND_2] [ntext] NULL,
	[CHANGED_2] [bit] NULL,
	[BACKUP_COMMAND_3] [ntext] NULL,
	[CHANGED_3] [bit] NULL,

	CONSTRAINT [FK_ARGENTOMEGA_DEVICECONFIGURATIONEXECJOB_DEVICECONFIGURATIONTASK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_BE99B792-751B-4927-B8FA-D50A6F0920FB] ON [VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE] ([MOTHER_UUID] ASC)
",
@"
CREATE INDEX [IX_EXECUTETIME_4391F7B4-220A-4C2A-A6CC-8C985183926A] ON [VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE] ([EXECUTETIME] ASC)
",


            }.ToArray();
        }

    }
}
