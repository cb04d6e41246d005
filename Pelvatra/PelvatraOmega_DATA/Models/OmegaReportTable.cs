/*
 * Holds one named report row with a bundled flag and row header, and gets its checksum by handing
 * the whole row to RecordHelper.CalculateCheckSum.
 */
using System;
using PelvatraCommon;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_REPORT.
    /// </summary>
    public class OmegaReportTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public bool bundled { get; set; }

        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
