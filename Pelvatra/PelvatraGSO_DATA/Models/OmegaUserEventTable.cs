using System;

namespace PelvatraGSO_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_USER_EVENT: something an operator did, as the product's user event
    /// log shows it.
    /// </summary>
    public class OmegaUserEventTable
    {
        public Guid uuid { get; set; }
        public string product { get; set; }
        public string user { get; set; }
        public string workstation { get; set; }
        public int severity { get; set; }
        public string source { get; set; }
        public string entity { get; set; }
        public DateTime event_time_utc { get; set; }
        public string message { get; set; }
    }
}
