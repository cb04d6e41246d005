/*
 * Entity for one named parameter owned by an OmegaSDKRuleTable row, reached through parent; type
 * and direction are kept as plain integers and value as text.
 */
using System;
using RalriTor;

namespace PelvatraOmegaforOracle_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM.
    /// </summary>
    public class OmegaSDKRuleQueryParamTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public string value { get; set; }
        public int direction { get; set; }

        public virtual OmegaSDKRuleTable parent { get; set; }
    }
}
