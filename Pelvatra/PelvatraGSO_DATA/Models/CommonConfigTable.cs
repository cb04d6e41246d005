using System;

namespace PelvatraGSO_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_COMMON_CONFIGURATION: a setting shared by all generators.
    /// key_type 1 is a number, 2 text.
    /// </summary>
    public class CommonConfigTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string key_name { get; set; }
        public string key_value { get; set; }
        public int key_type { get; set; }
    }
}
