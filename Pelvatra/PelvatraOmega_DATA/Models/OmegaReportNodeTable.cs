/*
 * Holds one named node of a report, tied to it by mother_uuid, with an int type number.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_REPORT_NODE.
    /// </summary>
    public class OmegaReportNodeTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public int type { get; set; }
    }
}
