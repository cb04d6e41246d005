/*
 * Row type for one generator of the pool: its name, cluster, install folders and shares, the last
 * reported hardware and heartbeat, and its time zone and running flags. The record_header carries
 * the checksum that DbAudit fills before a save when it is empty.
 */
using System;
using PelvatraCommon;

namespace PelvatraGSO_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_ENGINE: a Primary Generator of the pool, with its installation
    /// folders and last reported hardware (memory in MB) and heartbeat (UTC).
    /// </summary>
    public class OmegaMotorTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string name { get; set; }
        public string NETBIOS { get; set; }
        public string cluster { get; set; }
        public string home_path { get; set; }
        public string aam_home_path { get; set; }
        public string aof_home_path { get; set; }
        /// <summary>
        /// Nullable, so a row can exist before any core count, memory or heartbeat is known.
        /// </summary>
        public int? core { get; set; }
        public int? memory { get; set; }
        public DateTime? heartbeat { get; set; }
        public string share { get; set; }
        public string aam_share { get; set; }
        public string aof_share { get; set; }
        public string version { get; set; }
        public int weight { get; set; }
        public int status { get; set; }
        public bool running { get; set; }
        public bool active { get; set; }
        public string TZ { get; set; }
        public bool use_dst { get; set; }
        public int tz_bias { get; set; }
        public string location { get; set; }
        public bool dr_backup_engine { get; set; }

        /// <summary>
        /// Computed by RecordHelper over this row; callers can compare it with
        /// record_header.md5_checksum.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
