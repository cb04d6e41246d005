/*
 * Has the same shape as the entity extended property row, with lowercase vendor, key and value,
 * but its parent is a NetworkGroupTable.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY.
    /// </summary>
    public class NetworkGroupExtendedPropertyTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string vendor { get; set; }
        public string key { get; set; }
        public string value { get; set; }

        public virtual NetworkGroupTable parent { get; set; }
    }
}
