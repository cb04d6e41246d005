/*
 * Holds one configuration row as a key and value pair, with the shared row header, a row version
 * and an optional type number.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_CONFIGURATION.
    /// </summary>
    public class OmegaConfigTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string key_name { get; set; }
        public string key_value { get; set; }
        public int? key_type { get; set; }
    }
}
