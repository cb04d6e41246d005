/*
 * Gives an entity one role name, keyed by uuid, with a mother_uuid Guid and a parent EntityTable
 * reference.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY_ROLE.
    /// </summary>
    public class EntityRoleTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }

        public virtual EntityTable parent { get; set; }
    }
}
