/*
 * Records one Vendor string for an entity; both mother_uuid and the parent reference are kept, and
 * nothing in this class keeps the two in step.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT.
    /// </summary>
    public class EntityLicensedProductTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string Vendor { get; set; }

        public virtual EntityTable parent { get; set; }
    }
}
