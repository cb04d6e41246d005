using System;
using PelvatraCommon;

namespace PelvatraGSO_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_USER: a product user, by name in upper case, with its roles (comma
    /// list) and sign-in state.
    /// </summary>
    public class OmegaUserTable
    {
        public enum UserType
        {
            Windows = 0
        }

        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string name { get; set; }
        public string original_name { get; set; }
        public int user_type { get; set; }
        public bool not_allowed { get; set; }
        public bool locked_out { get; set; }
        public int failure_count { get; set; }
        public string roles { get; set; }
        public string mfa_email { get; set; }
        public string mfa_secret { get; set; }

        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
