/*
 * Row model of one rule of an EAP object, linked to its EAPObjectTable through mother_uuid and
 * parent.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_EAP_OBJECT_RULE.
    /// </summary>
    public class EAPObjectRuleTable
    {
        public const string TableName = "VALNEVO_CMDBX_EAP_OBJECT_RULE";

        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string toolset { get; set; }
        public string rule { get; set; }
        public bool use_outstanding_event { get; set; }
        /// <summary>
        /// weight is nullable, so a rule may have no weight.
        /// </summary>
        public double? weight { get; set; }

        public virtual EAPObjectTable parent { get; set; }
    }
}
