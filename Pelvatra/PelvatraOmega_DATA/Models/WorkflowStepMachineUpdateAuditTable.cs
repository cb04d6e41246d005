/*
 * Leaf of the workflow audit tree: the outcome of one update on one machine by title, revision,
 * id, nullable result code and status, with parent leading to the machine audit.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT.
    /// </summary>
    public class WorkflowStepMachineUpdateAuditTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string title { get; set; }
        public string revision { get; set; }
        public string id { get; set; }
        public int? result_code { get; set; }
        public string status { get; set; }

        public virtual WorkflowStepMachineAuditTable parent { get; set; }
    }
}
