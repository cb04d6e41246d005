/*
 * Second level of the workflow audit tree: one step of a run with its status, logic text and
 * success and failure counts, linked up through parent to the WorkflowAuditTable and down to its
 * per-machine audits.
 */
using System;
using System.Collections.Generic;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT.
    /// </summary>
    public class WorkflowStepAuditTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public int step { get; set; }
        public string status { get; set; }
        public string logic { get; set; }
        public int success { get; set; }
        public int failure { get; set; }

        public virtual WorkflowAuditTable parent { get; set; }
        public virtual ICollection<WorkflowStepMachineAuditTable> workflowstepmachineaudits { get; set; } = new List<WorkflowStepMachineAuditTable>();
    }
}
