using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using PelvatraCommon;

namespace PelvatraOmegaRTInfo
{
    public class RTAccount
    {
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
    }

    /// <summary>
    /// A licensed product and how many objects of each kind it may monitor.
    /// </summary>
    public class RTProduct
    {
        public string name { get; set; }
        public int? windows { get; set; }
        public int? workstation { get; set; }
        public int? unix { get; set; }
        public int? ip { get; set; }
        public int? as400 { get; set; }
        public int? cluster { get; set; }
        public int? printer { get; set; }
        public int? xenhost { get; set; }
        public int? vmware_object { get; set; }
        public int? internet_object { get; set; }
        public int? office365 { get; set; }
        public int? link { get; set; }
        public int? eap { get; set; }
        public int? generic { get; set; }
    }

    public class RTLicense
    {
        public string domain { get; set; }
        public string server { get; set; }
        public string licensePackage { get; set; }
        public string licenseTier { get; set; }
        public DateTime expiration_utc { get; set; }
        public bool bProductKey { get; set; }
        public bool bPelvatraReporterLicensed { get; set; }
        public bool bPelvatraSIEMCompleteLicensed { get; set; }
        public bool bTotalApplicationAssuranceLicensed { get; set; }
        public string CloudSubscriptionSize { get; set; }
        public bool bDisableCallback { get; set; }
        public List<RTProduct> products { get; set; } = new List<RTProduct>();
    }

    /// <summary>
    /// A Pelvatra Omega license: who made it where and when, the customer account and what is
    /// licensed, sealed by a checksum. A license file holds it as JSON encrypted with RTSeed.
    /// </summary>
    public class RTInfo
    {
        /// <summary>
        /// Days before expiration from which TestLicenseExpiration warns.
        /// </summary>
        private const int ExpirationWarningDays = 30;

        public static readonly string RTSeed = "PelvatraOmegaRTInfo";

        public DateTime create_time_utc { get; set; }
        public string keymaker { get; set; }
        public string workstation { get; set; }
        public string version { get; set; }
        public RTAccount account { get; set; }
        public RTLicense license { get; set; }
        public string checksum { get; set; }

        /// <summary>
        /// Reads a license file; raw is its text as stored. MyUserException when the file is not
        /// a Pelvatra Omega license.
        /// </summary>
        public static RTInfo ReadJson(string path, out string raw)
        {
            raw = File.ReadAllText(path).Trim();
            RTInfo rt;
            try
            {
                string json = CoreHelper.EncryptOrDecryptPassword(null, raw, false, RTSeed, true);
                rt = JsonConvert.DeserializeObject<RTInfo>(json, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            }
            catch (Exception ex) when (ex is CryptographicException || ex is FormatException || ex is JsonException)
            {
                rt = null;
            }
            if (rt == null || rt.license == null)
                throw new MyUserException("{0} is not a Pelvatra Omega license file", Path.GetFileName(path));
            return rt;
        }

        /// <summary>
        /// SHA-256 over the license content (all but the checksum) and RTSeed, as hex.
        /// </summary>
        public string CalcCheckSum()
        {
            string saved = checksum;
            checksum = null;
            string json = JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            checksum = saved;
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(json + RTSeed)));
        }

        /// <summary>
        /// The checksum matches, an account and products are licensed, and the license is for
        /// this computer's domain.
        /// </summary>
        public bool TestLicenseBasic(out string message)
        {
            message = null;
            if (string.IsNullOrEmpty(checksum) || checksum != CalcCheckSum())
                message = "The license has been altered";
            else if (account == null || license.products == null || license.products.Count == 0)
                message = "The license holds no account or no licensed product";
            else if (!string.IsNullOrEmpty(license.domain) && string.Compare(license.domain, Environment.UserDomainName, true) != 0)
                message = string.Format("The license is for domain '{0}'", license.domain);
            return message == null;
        }

        /// <summary>
        /// False when the license has expired. Within ExpirationWarningDays of its expiration it
        /// passes with bWarning set and the message saying when it expires.
        /// </summary>
        public bool TestLicenseExpiration(ref string message, ref bool bWarning)
        {
            if (license.expiration_utc <= DateTime.UtcNow)
            {
                message = string.Format("The license expired on {0:yyyy-MM-dd}", license.expiration_utc);
                return false;
            }
            if (license.expiration_utc <= DateTime.UtcNow.AddDays(ExpirationWarningDays))
            {
                bWarning = true;
                message = string.Format("The license expires on {0:yyyy-MM-dd}", license.expiration_utc);
            }
            return true;
        }
    }
}
