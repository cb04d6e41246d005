/*
 * Row model of an EAP object, with parent pointing to its entity and eapobjectrules holding its
 * rules.
 */
using System;
using System.Collections.Generic;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_EAP_OBJECT.
    /// </summary>
    public class EAPObjectTable
    {
        public const string TableName = "VALNEVO_CMDBX_EAP_OBJECT";

        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string device { get; set; }
        public double? weight { get; set; }
        public int option { get; set; }
        public double? threshold { get; set; }
        public bool? one_up_all_up { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new object can take rules without a null check.
        /// </summary>
        public virtual ICollection<EAPObjectRuleTable> eapobjectrules { get; set; } = new List<EAPObjectRuleTable>();
        public virtual EntityTable parent { get; set; }
    }
}
