using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_BASELINE_RULE: a Pelvatra Omega Baseline rule, of the kind its
    /// DISCRIMINATOR names.
    /// </summary>
    public class OmegaBaselineRuleTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string discriminator { get; set; }
        public string name { get; set; }
        public string console_comment { get; set; }
    }
}
