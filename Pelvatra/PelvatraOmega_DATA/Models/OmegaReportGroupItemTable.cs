/*
 * Holds one named, ranked item of a report group, tied to the group by mother_uuid and parent.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_REPORT_GROUP_ITEM.
    /// </summary>
    public class OmegaReportGroupItemTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public int rank { get; set; }

        public virtual OmegaReportGroupTable parent { get; set; }
    }
}
