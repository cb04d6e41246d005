/*
 * The shapes in which the Atlas web API returns credentials and machine tags. These are plain
 * property bags with no logic.
 */
using System;

namespace PelvatraAtlasWebApiData
{
    /// <summary>
    /// A credential as the Atlas web API hands it out: the common fields, type ("pass", "vmware",
    /// "xen", "azure", "hyperv" or "snmp") and the one settings group of that type.
    /// </summary>
    public class OmegaCredential
    {
        public Guid uuid { get; set; }
        public string create_domain { get; set; }
        public string create_user { get; set; }
        /// <summary>
        /// The times are plain DateTime values; nothing here sets or checks their Kind.
        /// </summary>
        public DateTime create_time_utc { get; set; }
        public DateTime modify_time_utc { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        /// <summary>
        /// type is a free string; nothing in these classes ties it to which settings group is
        /// filled.
        /// </summary>
        public string type { get; set; }
        public OmegaCredentialUserPass userpass { get; set; }
        public OmegaCredentialVMware vmware { get; set; }
        public OmegaCredentialXen xen { get; set; }
        public OmegaCredentialAzure azure { get; set; }
        public OmegaCredentialHyperV hyperv { get; set; }
        public OmegaCredentialSnmp snmp { get; set; }
    }

    public class OmegaCredentialUserPass
    {
        public string logon { get; set; }
        public string password { get; set; }
    }

    public class OmegaCredentialVMware
    {
        public string vm_logon { get; set; }
        public string vm_password { get; set; }
        /// <summary>
        /// The nullable fields let a settings group leave a value unset instead of sending a
        /// default.
        /// </summary>
        public int? VMPort { get; set; }
        public bool? bNoHttps { get; set; }
        public string VCenter { get; set; }
    }

    public class OmegaCredentialXen
    {
        public string Logon { get; set; }
        public string Password { get; set; }
        public string XenServer { get; set; }
        public int? Port { get; set; }
    }

    public class OmegaCredentialAzure
    {
        public string ApplicationId { get; set; }
        public string DirectoryId { get; set; }
        public string CertificateThumbPrint { get; set; }
    }

    public class OmegaCredentialHyperV
    {
        public string Logon { get; set; }
        public string Password { get; set; }
        public string HyperVHost { get; set; }
        public bool? bPSHttps { get; set; }
        public int? PSPort { get; set; }
    }

    public class OmegaCredentialSnmp
    {
        /// <summary>
        /// version, AuthenticationProtocol and EncryptionAlgorithm are plain ints, not enums.
        /// </summary>
        public int? version { get; set; }
        public string Community { get; set; }
        public string SnmpUser { get; set; }
        public string SnmpAuthPassword { get; set; }
        public string SnmpEncryptPassword { get; set; }
        public int? AuthenticationProtocol { get; set; }
        public int? EncryptionAlgorithm { get; set; }
        public int? Port { get; set; }
    }

    /// <summary>
    /// The three tags of a machine or of one of its ports.
    /// </summary>
    public class MachineTags
    {
        public string tag_1 { get; set; }
        public string tag_2 { get; set; }
        public string tag_3 { get; set; }
    }
}
