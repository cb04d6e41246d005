/*
 * Holds one report parameter as name, display name, type and value, all strings, tied to its
 * report by mother_uuid.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_REPORT_PARAM.
    /// </summary>
    public class OmegaReportParamTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public string display_name { get; set; }
        public string type { get; set; }
        public string value { get; set; }
    }
}
