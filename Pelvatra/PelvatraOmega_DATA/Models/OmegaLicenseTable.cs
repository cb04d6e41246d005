/*
 * Holds one applied license: its status and message, file, domain and server, expiry, package and
 * tier, feature flags, holder contact details and the license text, and owns its per-product rows.
 */
using System;
using System.Collections.Generic;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH.
    /// </summary>
    public class OmegaLicenseTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        /// <summary>
        /// Nullable, so null stays apart from any status number.
        /// </summary>
        public int? license_status { get; set; }
        public string licensed_message { get; set; }
        /// <summary>
        /// apply_license_time_utc and expiration_utc are not nullable, so an unset value reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime apply_license_time_utc { get; set; }
        public string license_file_name { get; set; }
        public string licensed_domain { get; set; }
        public string licensed_server { get; set; }
        public DateTime expiration_utc { get; set; }
        public string licensed_package { get; set; }
        public string licensed_tier { get; set; }
        public bool is_lite_license { get; set; }
        public bool is_production_license { get; set; }
        /// <summary>
        /// These three flags are nullable bools, so null stays distinct from false, unlike the
        /// plain bool flags around them.
        /// </summary>
        public bool? is_pelvatra_reporter_licensed { get; set; }
        public bool? is_pelvatra_siem_complete_licensed { get; set; }
        public bool? is_total_application_assurance_licensed { get; set; }
        public string cloud_subscription_size { get; set; }
        public bool disable_callback { get; set; }
        public string company { get; set; }
        public string contact { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string address_1 { get; set; }
        public string address_2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zipcode { get; set; }
        public string country { get; set; }
        public string salerep { get; set; }
        public string license { get; set; }

        /// <summary>
        /// Empty on a new row, so product rows can be added directly.
        /// </summary>
        public virtual ICollection<OmegaLicenseProductTable> omegalicenseproducts { get; set; } = new List<OmegaLicenseProductTable>();
    }
}
