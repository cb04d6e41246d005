/*
 * Holds the console access settings of an IP device: communication and logon options, a port,
 * timeouts, key and plink parameters, prompts, an elevate step, and two show commands with their
 * column positions.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_DEVICE_CONSOLE.
    /// </summary>
    public class IpDeviceConsoleTable
    {
        public Guid uuid { get; set; }
        public int ip_console_comm_option { get; set; }
        public int? ip_console_port { get; set; }
        public int ip_console_logon_option { get; set; }
        /// <summary>
        /// ip_console_step_timeout is nullable, while ip_console_ssh_timeout below is a plain int
        /// that defaults to 0.
        /// </summary>
        public int? ip_console_step_timeout { get; set; }
        public int ip_console_ssh_timeout { get; set; }
        public string ip_console_ppk { get; set; }
        public string ip_console_plink_other_parameters { get; set; }
        public string ip_console_logon_prompt { get; set; }
        public string ip_console_password_prompt { get; set; }
        public bool ip_console_require_elevate { get; set; }
        public string ip_console_elevate_command { get; set; }
        public string ip_console_terminal_command { get; set; }
        public string ip_console_elevate_password { get; set; }
        public bool ip_console_dismiss_banner { get; set; }
        /// <summary>
        /// Each show command string is paired with two nullable column indexes, and null means no
        /// column was given. The class does not say whether the indexes count from 0 or 1.
        /// </summary>
        public string ip_console_show_mac_address { get; set; }
        public int? ip_console_show_mac_address_mac_column { get; set; }
        public int? ip_console_show_mac_address_port_column { get; set; }
        public string ip_console_show_arp { get; set; }
        public int? ip_console_show_arp_mac_column { get; set; }
        public int? ip_console_show_arp_ip_column { get; set; }
        public string ip_console_terminal_prompt { get; set; }

        public virtual EntityTable parent { get; set; }
    }
}
