using System;

namespace RalriTor
{
    /// <summary>
    /// A row of the RuleOneService table of an SDK product (e.g. VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE); each product's data
    /// context maps it to its own table.
    /// </summary>
    public class OmegaSDKRuleOneServiceTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string display_name { get; set; }
        public string service_name { get; set; }
        public bool use_regexp { get; set; }
        public bool use_macro { get; set; }

        public virtual OmegaSDKRuleTable parent { get; set; }
    }
}
