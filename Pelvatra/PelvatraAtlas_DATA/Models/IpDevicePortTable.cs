/*
 * Describes one port of an entity: interface index, names, alias, MAC, speed, VLAN, type, tier,
 * three tags, an ignore flag and a WAN flag.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_DEVICE_PORT.
    /// </summary>
    public class IpDevicePortTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        /// <summary>
        /// ifindex is a string, not a number, so sorting by it orders the values as text; for
        /// example, "10" sorts before "2".
        /// </summary>
        public string ifindex { get; set; }
        public string port { get; set; }
        public string mac_address { get; set; }
        public string ifdesc { get; set; }
        public string ifname { get; set; }
        public string ifalias { get; set; }
        /// <summary>
        /// line_speed and tier are nullable, while ignore_flag is a plain bool that defaults to
        /// false.
        /// </summary>
        public int? line_speed { get; set; }
        public string vlan { get; set; }
        public string type { get; set; }
        public int? tier { get; set; }
        public string tag_1 { get; set; }
        public string tag_2 { get; set; }
        public string tag_3 { get; set; }
        public bool ignore_flag { get; set; }
        public bool? is_wan_port { get; set; }
        public string description { get; set; }

        public virtual EntityTable parent { get; set; }
    }
}
