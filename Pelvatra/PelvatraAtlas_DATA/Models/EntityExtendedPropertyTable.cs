/*
 * Holds one Vendor, Key and Value string triple for an entity, identified by its own uuid, with a
 * mother_uuid Guid and a parent EntityTable reference.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY.
    /// </summary>
    public class EntityExtendedPropertyTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string Vendor { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }

        public virtual EntityTable parent { get; set; }
    }
}
