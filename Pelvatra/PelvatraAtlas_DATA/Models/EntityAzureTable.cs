/*
 * Row model of an entity's Azure settings; it has no mother_uuid, so parent is its only reference
 * to EntityTable.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_AZURE_PARAMS.
    /// </summary>
    public class EntityAzureTable
    {
        public Guid uuid { get; set; }
        public bool az_vpc { get; set; }
        public string az_subscription { get; set; }
        public string az_subscription_name { get; set; }
        public string az_resource_group { get; set; }
        public string az_az_location { get; set; }

        public virtual EntityTable parent { get; set; }
    }
}
