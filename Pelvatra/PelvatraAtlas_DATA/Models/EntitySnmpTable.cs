/*
 * Holds the SNMP settings of an entity: a sysobjectid, Hosting, a default context name, two ARP
 * table OID strings and two flags.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_SNMP_PARAMS.
    /// </summary>
    public class EntitySnmpTable
    {
        public Guid uuid { get; set; }
        public string sysobjectid { get; set; }
        public string Hosting { get; set; }
        public string snmp_default_context_name { get; set; }
        public string snmp_arp_table_ip_oid { get; set; }
        public string snmp_arp_table_mac_oid { get; set; }
        public bool snmp_not_use_dot1dbasebridgeport { get; set; }
        /// <summary>
        /// Nullable, so null stands apart from false, whereas snmp_not_use_dot1dbasebridgeport
        /// above is a plain bool that defaults to false.
        /// </summary>
        public bool? snmp_support_rfc2233 { get; set; }

        public virtual EntityTable parent { get; set; }
    }
}
