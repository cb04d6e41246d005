using System;

namespace RalriTor
{
    /// <summary>
    /// A row of the RuleOneCounter table of an SDK product (e.g. VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER); each product's data
    /// context maps it to its own table.
    /// </summary>
    public class OmegaSDKRuleOneCounterTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public int rank { get; set; }
        public int subrule_type { get; set; }
        public string formula { get; set; }
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public bool perf_instance_include { get; set; }
        public string perf_instance { get; set; }
        public bool instance_use_regexp { get; set; }
        public int algorithm { get; set; }
        public int calculation { get; set; }
        public int? delta_interval { get; set; }
        public int? scale { get; set; }
        public int compare { get; set; }
        public int? value_1 { get; set; }
        public int? value_2 { get; set; }
        public string var_name { get; set; }

        public virtual OmegaSDKRuleTable parent { get; set; }
    }
}
