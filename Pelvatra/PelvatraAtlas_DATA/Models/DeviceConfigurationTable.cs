/*
 * Row model of one configuration backup, with the SQL table name kept in a constant.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_DEVICE_CONFIGURATION.
    /// </summary>
    public class DeviceConfigurationTable
    {
        public const string TableName = "VALNEVO_DEVICE_CONFIGURATION";

        public Guid uuid { get; set; }
        public string machine { get; set; }
        public int index { get; set; }
        public string command { get; set; }
        /// <summary>
        /// backuputc is a DateTime and holds the time the backup was taken.
        /// </summary>
        public DateTime backuputc { get; set; }
        public string backup { get; set; }
        public string changes { get; set; }
    }
}
