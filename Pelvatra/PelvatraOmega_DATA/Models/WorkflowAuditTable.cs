/*
 * Top of a four-level audit tree: one workflow run with its job number, generator, UTC start and
 * end, status and string logs. It owns step audits, which own machine audits, which in turn own
 * per-update audits.
 */
using System;
using System.Collections.Generic;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_WORKFLOW_AUDIT.
    /// </summary>
    public class WorkflowAuditTable
    {
        public Guid uuid { get; set; }
        public string workflow { get; set; }
        public int? job_number { get; set; }
        public string generator { get; set; }
        public DateTime? start_time_utc { get; set; }
        public DateTime? end_time_utc { get; set; }
        public string status { get; set; }
        public string notifications { get; set; }
        public string warnings_and_errors { get; set; }
        public string task_log { get; set; }

        /// <summary>
        /// Starts as an empty list so steps can be attached to a new run before it is saved;
        /// virtual lets Entity Framework load it lazily.
        /// </summary>
        public virtual ICollection<WorkflowStepAuditTable> workflowstepaudits { get; set; } = new List<WorkflowStepAuditTable>();
    }
}
