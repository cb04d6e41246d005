/*
 * Records one neighbour seen from an entity: its sysname, MAC, IP and port name, the local ifindex
 * and the polling method, all held as strings.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR.
    /// </summary>
    public class IpDeviceNeighborTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string neighbor_sysname { get; set; }
        public string neighbor_mac_address { get; set; }
        public string neighbor_ip_address { get; set; }
        public string neighbor_port_name { get; set; }
        public string local_ifindex { get; set; }
        public string neighbor_polling_method { get; set; }

        public virtual EntityTable parent { get; set; }
    }
}
