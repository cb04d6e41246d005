/*
 * Holds one daughter record: its identity, host and network details, platform facts, time zone
 * settings, pool, status and weight numbers, a heartbeat time and a checksum string, plus the
 * shared row header.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_DAUGHTER.
    /// </summary>
    public class OmegaDaughterTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public string mother { get; set; }
        public bool remote { get; set; }
        public string protocol { get; set; }
        public string cluster { get; set; }
        public string account { get; set; }
        public string location { get; set; }
        public string description { get; set; }
        public string display_version { get; set; }
        public string version { get; set; }
        public string NETBIOS { get; set; }
        public string home_path { get; set; }
        public string share { get; set; }
        public string os { get; set; }
        public string cpu { get; set; }
        /// <summary>
        /// core and memory are nullable, so null (not known) stays distinct from zero.
        /// </summary>
        public int? core { get; set; }
        public int? memory { get; set; }
        public string tz { get; set; }
        public bool use_dst { get; set; }
        /// <summary>
        /// tz_bias is a plain int, so it reads 0 when never set.
        /// </summary>
        public int tz_bias { get; set; }
        public string ip_address { get; set; }
        public string fqdn { get; set; }
        public int pool_size { get; set; }
        public int status { get; set; }
        public bool dr_backup_engine { get; set; }
        public int weight { get; set; }
        /// <summary>
        /// Null until a heartbeat time is set, so a new row has no heartbeat.
        /// </summary>
        public DateTime? heartbeat { get; set; }
        public string checksum { get; set; }
    }
}
