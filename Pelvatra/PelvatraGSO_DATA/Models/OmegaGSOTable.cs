using System;
using PelvatraCommon;

namespace PelvatraGSO_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_GSO: a global settings object definition.
    /// </summary>
    public class OmegaGSOTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }

        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// A row of VALNEVO_OMEGA_CONTACT: who owns the systems a customer monitors.
    /// </summary>
    public class OmegaContactTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string name { get; set; }
        public string PointOfContact { get; set; }
        public string ContactEmail { get; set; }
        public string SystemOwner { get; set; }
    }
}
