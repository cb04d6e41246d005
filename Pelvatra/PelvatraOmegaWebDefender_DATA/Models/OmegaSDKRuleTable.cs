using System;
using PelvatraCommon;

namespace PelvatraOmegaWebDefender_DATA.Models
{
    /// <summary>
    /// A rule of Pelvatra Omega for WebDefender. Each kind of rule is a class of its own, told
    /// apart by DISCRIMINATOR, and uses the columns its kind needs.
    /// </summary>
    public abstract class OmegaSDKRuleTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string name { get; set; }
        public string description { get; set; }
        public string folderPath { get; set; }
        public Guid folder_uuid { get; set; }
        public string category { get; set; }
        public string site { get; set; }
        public string app_pool { get; set; }
        public string url { get; set; }
        public string server { get; set; }
        public int? threshold { get; set; }
        public string keywords { get; set; }
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public string perf_instance { get; set; }
        public int? compare { get; set; }
        public double? value_1 { get; set; }
        public double? value_2 { get; set; }

        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
