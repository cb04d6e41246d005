/*
 * A device configuration backup task with up to three numbered command and config size pairs and
 * the runs recorded for it.
 */
using System;
using System.Collections.Generic;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK.
    /// </summary>
    public class DeviceConfigurationTaskTable
    {
        public Guid uuid { get; set; }
        public string machine { get; set; }
        public DateTime? lastruntime { get; set; }
        public string relator { get; set; }
        public bool? status { get; set; }
        public string backup_command_1 { get; set; }
        public int? config_size_1 { get; set; }
        public string backup_command_2 { get; set; }
        public int? config_size_2 { get; set; }
        public string backup_command_3 { get; set; }
        public int? config_size_3 { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new task can take runs before any are loaded; virtual lets
        /// Entity Framework load them lazily.
        /// </summary>
        public virtual ICollection<DeviceConfigurationExecJobTable> deviceconfigurationexecjobs { get; set; } = new List<DeviceConfigurationExecJobTable>();
    }
}
