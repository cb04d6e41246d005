/*
 * Holds one rule's saved state on a machine as a JSON string, with the last run time.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_TASK_STATE.
    /// </summary>
    public class OmegaTaskStateTable
    {
        public Guid uuid { get; set; }
        public string rule { get; set; }
        public string machine { get; set; }
        public DateTime? lastruntime { get; set; }
        public string task_state_json { get; set; }
    }
}
