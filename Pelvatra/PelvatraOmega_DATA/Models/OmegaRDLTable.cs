/*
 * Holds one named RDL entry with its text, a built_in flag, the shared row header and a row
 * version.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of PELVATRA_OMEGA_RDL.
    /// </summary>
    public class OmegaRDLTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public string rdl { get; set; }
        public bool built_in { get; set; }
    }
}
