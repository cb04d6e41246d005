using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CREDENTIAL.
    /// </summary>
    public class OmegaCredentialTable
    {
        public const string TableName = "VALNEVO_CREDENTIAL";

        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string user_logon { get; set; }
        public string user_password { get; set; }
        public string vm_logon { get; set; }
        public string vm_password { get; set; }
        public int? vm_port { get; set; }
        public bool? vm_no_https { get; set; }
        public string vm_vcenter { get; set; }
        public string xen_xenserver { get; set; }
        public int? xen_port { get; set; }
        public string xen_logon { get; set; }
        public string xen_password { get; set; }
        public string az_displayname { get; set; }
        public string az_applicationid { get; set; }
        public string az_directoryid { get; set; }
        public string az_certificatethumbprint { get; set; }
        public string hyperv_hypervhost { get; set; }
        public bool? hyperv_ps_https { get; set; }
        public int? hyperv_ps_port { get; set; }
        public string hyperv_logon { get; set; }
        public string hyperv_password { get; set; }
        public int? snmp_snmp_version { get; set; }
        public string snmp_community { get; set; }
        public string snmp_snmpuser { get; set; }
        public string snmp_snmpauthpassword { get; set; }
        public string snmp_snmpencryptpassword { get; set; }
        public int? snmp_authenticationprotocol { get; set; }
        public int? snmp_encryptionalgorithm { get; set; }
        public int? snmp_port { get; set; }
    }
}
