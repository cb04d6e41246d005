/*
 * One run of a device configuration backup task, tied to its task by mother_uuid and the parent
 * navigation; each of the three command columns has a nullable changed flag beside it.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE.
    /// </summary>
    public class DeviceConfigurationExecJobTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public DateTime executetime { get; set; }
        public string executor { get; set; }
        public bool status { get; set; }
        public string backup_command_1 { get; set; }
        public bool? changed_1 { get; set; }
        public string backup_command_2 { get; set; }
        public bool? changed_2 { get; set; }
        public string backup_command_3 { get; set; }
        public bool? changed_3 { get; set; }

        public virtual DeviceConfigurationTaskTable parent { get; set; }
    }
}
