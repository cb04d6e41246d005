using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_SNMP_RULE; the rule table of each product has the same columns.
    /// </summary>
    public class OmegaRuleTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string name { get; set; }
        public string console_comment { get; set; }
    }
}
