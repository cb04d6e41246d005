/*
 * Holds the backup settings of an IP device: a communication option, SCP source and destination
 * paths with two flags, a count of versions to keep, and three numbered command slots. Each slot
 * has a command, an optional timeout, an ignore-lines count, a validator, a skip flag and an
 * ignore-line pattern.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP.
    /// </summary>
    public class IpDeviceBackupTable
    {
        public Guid uuid { get; set; }
        public int ip_backup_comm_option { get; set; }
        public string ip_backup_scp_source_path { get; set; }
        public string ip_backup_scp_destination_path { get; set; }
        public bool ip_backup_scp_append_datetime_sufix { get; set; }
        public bool ip_backup_scp_test_change { get; set; }
        /// <summary>
        /// Nullable, so a count that was never set stays null and is distinct from 0.
        /// </summary>
        public int? ip_backup_keep_last_versions { get; set; }
        /// <summary>
        /// Slots _1 to _3 share one shape; ip_backup_ignore_lines_n is a plain int defaulting to 0,
        /// while the timeout beside it is nullable.
        /// </summary>
        public string ip_backup_command_1 { get; set; }
        public int? ip_backup_command_timeout_1 { get; set; }
        public int ip_backup_ignore_lines_1 { get; set; }
        public string ip_backup_validator_1 { get; set; }
        public bool ip_backup_skip_before_validator_1 { get; set; }
        public string ip_backup_ignore_line_pattern_1 { get; set; }
        public string ip_backup_command_2 { get; set; }
        public int? ip_backup_command_timeout_2 { get; set; }
        public int ip_backup_ignore_lines_2 { get; set; }
        public string ip_backup_validator_2 { get; set; }
        public bool ip_backup_skip_before_validator_2 { get; set; }
        public string ip_backup_ignore_line_pattern_2 { get; set; }
        public string ip_backup_command_3 { get; set; }
        public int? ip_backup_command_timeout_3 { get; set; }
        public int ip_backup_ignore_lines_3 { get; set; }
        public string ip_backup_validator_3 { get; set; }
        public bool ip_backup_skip_before_validator_3 { get; set; }
        public string ip_backup_ignore_line_pattern_3 { get; set; }

        public virtual EntityTable parent { get; set; }
    }
}
