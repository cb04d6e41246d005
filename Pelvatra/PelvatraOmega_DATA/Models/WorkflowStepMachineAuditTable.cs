/*
 * Third level of the workflow audit tree: what one step did on one machine, with its action,
 * status, UTC start and end and summary; parent leads to the step and the collection to the
 * per-update audits below it.
 */
using System;
using System.Collections.Generic;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT.
    /// </summary>
    public class WorkflowStepMachineAuditTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string machine { get; set; }
        public string action { get; set; }
        public string status { get; set; }
        public DateTime? start_time_utc { get; set; }
        public DateTime? end_time_utc { get; set; }
        public string summary { get; set; }

        public virtual WorkflowStepAuditTable parent { get; set; }
        public virtual ICollection<WorkflowStepMachineUpdateAuditTable> workflowstepmachineupdateaudits { get; set; } = new List<WorkflowStepMachineUpdateAuditTable>();
    }
}
