using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_SIEM_WATERMARK.
    /// </summary>
    public class WaterMarkTable
    {
        public Guid uuid { get; set; }
        public Guid policy_uuid { get; set; }
        public string last_data_point { get; set; }
    }
}
