/*
 * Holds one rule result record for a machine, vendor and rule on a date, with a nullable failure
 * number, last success and failure times, and two fina strings.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_BAD_RULE_STAT.
    /// </summary>
    public class OmegaRuleExecutionTable
    {
        public Guid uuid { get; set; }
        public string machine { get; set; }
        public string vendor { get; set; }
        public string rule { get; set; }
        public DateTime date { get; set; }
        public int? failure { get; set; }
        public DateTime? last_success_time_utc { get; set; }
        public DateTime? last_failure_time_utc { get; set; }
        public string fina_engine { get; set; }
        public string fina_reason { get; set; }
    }
}
