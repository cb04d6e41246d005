/*
 * Holds the latest state of one relator's job on a machine, with last and next run times, and owns
 * the execution rows recorded for it.
 */
using System;
using System.Collections.Generic;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_JOBWATERMARK.
    /// </summary>
    public class OmegaJobWatermarkTable
    {
        public Guid uuid { get; set; }
        public string relator { get; set; }
        public string machine { get; set; }
        public string submitter { get; set; }
        public string te { get; set; }
        public string executor { get; set; }
        public int? taskstatus { get; set; }
        public DateTime? lastruntime { get; set; }
        public DateTime? nextruntime { get; set; }
        public int taskstate { get; set; }
        public string machines_of_workflow { get; set; }

        /// <summary>
        /// Empty on a new row, so execution records can be added without a null check.
        /// </summary>
        public virtual ICollection<OmegaExecJobTable> omegaexecjobs { get; set; } = new List<OmegaExecJobTable>();
    }
}
