/*
 * Holds one rule of a relator, tied by mother_uuid and parent, with its assembly prefix,
 * parameters, action and three flags on how it fires and runs.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_RELATOR_RULE.
    /// </summary>
    public class OmegaRelatorRuleTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string rule { get; set; }
        public string assembly_prefix { get; set; }
        public string parameters { get; set; }
        public string action { get; set; }
        public bool fire_event_always { get; set; }
        public bool action_output_as_rca { get; set; }
        public bool prerequisite { get; set; }

        public virtual OmegaRelatorTable parent { get; set; }
    }
}
