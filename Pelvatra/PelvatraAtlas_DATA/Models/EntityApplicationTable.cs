/*
 * Row model that names one application of an entity, linked by mother_uuid and parent.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_APPLICATION.
    /// </summary>
    public class EntityApplicationTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }

        public virtual EntityTable parent { get; set; }
    }
}
