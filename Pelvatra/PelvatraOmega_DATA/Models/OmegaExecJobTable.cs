/*
 * Holds one execution record of a job, tied by mother_uuid and parent to a job watermark row, with
 * who submitted and ran it, its pool, time, status and number.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_EXECJOBS.
    /// </summary>
    public class OmegaExecJobTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string submitter { get; set; }
        public string te { get; set; }
        public string executor { get; set; }
        public int? pool_id { get; set; }
        public DateTime? executetime { get; set; }
        public int? taskstatus { get; set; }
        public int adhoc { get; set; }
        public int? job_number { get; set; }
        public bool? waterfall { get; set; }

        public virtual OmegaJobWatermarkTable parent { get; set; }
    }
}
