/*
 * Holds the latest status of one port on a machine for a relator: an up flag, last alive and poll
 * times, port state numbers, traffic rates and totals, and wifi client counts.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_SLA_STATUS.
    /// </summary>
    public class OmegaSLAStatusTable
    {
        public Guid uuid { get; set; }
        public string machine { get; set; }
        public string port { get; set; }
        public bool status { get; set; }
        public string relator { get; set; }
        public DateTime? last_alive_time_utc { get; set; }
        public bool use_fina { get; set; }
        public string description { get; set; }
        public int? port_status_value { get; set; }
        public int? port_stpstate_value { get; set; }
        public bool? port_disabled { get; set; }
        public double? in_mbps { get; set; }
        public double? out_mbps { get; set; }
        public double? in_mbytes { get; set; }
        public double? out_mbytes { get; set; }
        public int? wifi_clients { get; set; }
        public int? wifi_guests { get; set; }
        /// <summary>
        /// last_poll_time_utc is not nullable, unlike last_alive_time_utc, so an unset poll time
        /// reads as DateTime.MinValue.
        /// </summary>
        public DateTime last_poll_time_utc { get; set; }
    }
}
