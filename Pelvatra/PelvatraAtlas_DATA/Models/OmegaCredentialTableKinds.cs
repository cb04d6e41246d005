/*
 * Declares six credential kinds, each deriving from OmegaCredentialTable and adding only its own
 * fields: password logon, VMware, Xen, Azure, Hyper-V and SNMP.
 */
namespace PelvatraAtlas_DATA.Models
{
    // The kinds of credential. They share VALNEVO_CREDENTIAL, told apart by its DISCRIMINATOR
    // column; each uses only its own group of columns (USER_*, VM_*, XEN_*, AZ_*, HYPERV_*,
    // SNMP_*). Passwords are stored encrypted with the logon as key.

    public class OmegaCredentialPasswordTable : OmegaCredentialTable
    {
        /// <summary>
        /// The casing differs between kinds: logon and password here and in VMware, Logon and
        /// Password in Xen and Hyper-V. Code that reads these properties by name must match each
        /// kind.
        /// </summary>
        public string logon { get; set; }
        public string password { get; set; }
    }

    public class OmegaCredentialVMwareTable : OmegaCredentialTable
    {
        public string logon { get; set; }
        public string password { get; set; }
        public int? port { get; set; }
        /// <summary>
        /// bNoHttps, like the other bool? fields, has three states, and null means not set.
        /// </summary>
        public bool? bNoHttps { get; set; }
        public string VCenter { get; set; }
    }

    public class OmegaCredentialXenTable : OmegaCredentialTable
    {
        public string Logon { get; set; }
        public string Password { get; set; }
        public string XenServer { get; set; }
        public int? Port { get; set; }
    }

    public class OmegaCredentialAzureTable : OmegaCredentialTable
    {
        /// <summary>
        /// The Azure kind has no logon or password property, only three identifier strings.
        /// </summary>
        public string ApplicationId { get; set; }
        public string DirectoryId { get; set; }
        public string CertificateThumbPrint { get; set; }
    }

    public class OmegaCredentialHyperVTable : OmegaCredentialTable
    {
        public string Logon { get; set; }
        public string Password { get; set; }
        public string HyperVHost { get; set; }
        public bool? bPSHttps { get; set; }
        public int? PSPort { get; set; }
    }

    public class OmegaCredentialSnmpTable : OmegaCredentialTable
    {
        /// <summary>
        /// version, AuthenticationProtocol and EncryptionAlgorithm are nullable ints, and this
        /// class maps none of them to names.
        /// </summary>
        public int? version { get; set; }
        public string Community { get; set; }
        public string SnmpUser { get; set; }
        public string SnmpAuthPassword { get; set; }
        public string SnmpEncryptPassword { get; set; }
        public int? AuthenticationProtocol { get; set; }
        public int? EncryptionAlgorithm { get; set; }
        /// <summary>
        /// Port is nullable here, as in the Xen kind; VMware spells it lowercase port.
        /// </summary>
        public int? Port { get; set; }
    }
}
