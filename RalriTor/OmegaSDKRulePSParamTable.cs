using System;

namespace RalriTor
{
    /// <summary>
    /// A row of the RulePSParam table of an SDK product (e.g. VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM); each product's data
    /// context maps it to its own table.
    /// </summary>
    public class OmegaSDKRulePSParamTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public string value { get; set; }

        public virtual OmegaSDKRuleTable parent { get; set; }
    }
}
