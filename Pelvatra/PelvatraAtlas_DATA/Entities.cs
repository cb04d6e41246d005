namespace PelvatraAtlas_DATA
{
    /// <summary>
    /// Column names every Atlas table shares: key, record header, record lock, row version and discriminator.
    /// </summary>
    public static class BaseEntity
    {
        public const string FIELD_CREATE_DOMAIN = "CREATE_DOMAIN";
        public const string FIELD_CREATE_MACHINE = "CREATE_MACHINE";
        public const string FIELD_CREATE_TIME_UTC = "CREATE_TIME_UTC";
        public const string FIELD_CREATE_USER = "CREATE_USER";
        public const string FIELD_DISCRIMINATOR = "DISCRIMINATOR";
        public const string FIELD_LOCK_COMPONENT = "LOCK_COMPONENT";
        public const string FIELD_LOCK_DOMAIN = "LOCK_DOMAIN";
        public const string FIELD_LOCK_MACHINE = "LOCK_MACHINE";
        public const string FIELD_LOCK_MODULE = "LOCK_MODULE";
        public const string FIELD_LOCK_PROCESS_ID = "LOCK_PROCESS_ID";
        public const string FIELD_LOCK_STATUS = "LOCK_STATUS";
        public const string FIELD_LOCK_THREAD_ID = "LOCK_THREAD_ID";
        public const string FIELD_LOCK_TIME_UTC = "LOCK_TIME_UTC";
        public const string FIELD_LOCK_USER = "LOCK_USER";
        public const string FIELD_LOCK_USER_TYPE = "LOCK_USER_TYPE";
        public const string FIELD_MD5_CHECKSUM = "MD5_CHECKSUM";
        public const string FIELD_MODIFY_DOMAIN = "MODIFY_DOMAIN";
        public const string FIELD_MODIFY_MACHINE = "MODIFY_MACHINE";
        public const string FIELD_MODIFY_TIME_UTC = "MODIFY_TIME_UTC";
        public const string FIELD_MODIFY_USER = "MODIFY_USER";
        public const string FIELD_ROWVERSION = "ROWVERSION";
        public const string FIELD_UUID = "UUID";
    }

    /// <summary>
    /// Column names of a named Atlas object.
    /// </summary>
    public static class EntityBaseEntity
    {
        public const string FIELD_DESCRIPTION = "DESCRIPTION";
        public const string FIELD_NAME = "NAME";
    }

    /// <summary>
    /// Column names of the logon of a credential.
    /// </summary>
    public static class CredentialEntity
    {
        public const string FIELD_USER_LOGON = "USER_LOGON";
        public const string FIELD_USER_PASSWORD = "USER_PASSWORD";
    }

    /// <summary>
    /// Column names of the VMware, Xen, Azure, Hyper-V and SNMP settings of a credential.
    /// </summary>
    public static class OmegaCredentialEntity
    {
        public const string FIELD_AZ_APPLICATIONID = "AZ_APPLICATIONID";
        public const string FIELD_AZ_CERTIFICATETHUMBPRINT = "AZ_CERTIFICATETHUMBPRINT";
        public const string FIELD_AZ_DIRECTORYID = "AZ_DIRECTORYID";
        public const string FIELD_AZ_DISPLAYNAME = "AZ_DISPLAYNAME";
        public const string FIELD_HYPERV_HYPERVHOST = "HYPERV_HYPERVHOST";
        public const string FIELD_HYPERV_LOGON = "HYPERV_LOGON";
        public const string FIELD_HYPERV_PASSWORD = "HYPERV_PASSWORD";
        public const string FIELD_SNMP_COMMUNITY = "SNMP_COMMUNITY";
        public const string FIELD_SNMP_PORT = "SNMP_PORT";
        public const string FIELD_SNMP_SNMPAUTHPASSWORD = "SNMP_SNMPAUTHPASSWORD";
        public const string FIELD_SNMP_SNMPENCRYPTPASSWORD = "SNMP_SNMPENCRYPTPASSWORD";
        public const string FIELD_SNMP_SNMPUSER = "SNMP_SNMPUSER";
        public const string FIELD_SNMP_SNMP_VERSION = "SNMP_SNMP_VERSION";
        public const string FIELD_VM_LOGON = "VM_LOGON";
        public const string FIELD_VM_NO_HTTPS = "VM_NO_HTTPS";
        public const string FIELD_VM_PASSWORD = "VM_PASSWORD";
        public const string FIELD_VM_PORT = "VM_PORT";
        public const string FIELD_VM_VCENTER = "VM_VCENTER";
        public const string FIELD_XEN_LOGON = "XEN_LOGON";
        public const string FIELD_XEN_PASSWORD = "XEN_PASSWORD";
        public const string FIELD_XEN_PORT = "XEN_PORT";
        public const string FIELD_XEN_XENSERVER = "XEN_XENSERVER";
    }

    /// <summary>
    /// Column names of a device configuration backup.
    /// </summary>
    public static class DeviceConfigurationEntity
    {
        public const string FIELD_BACKUP = "BACKUP";
        public const string FIELD_CHANGES = "CHANGES";
        public const string FIELD_COMMAND = "COMMAND";
        public const string FIELD_INDEX = "INDEX";
        public const string FIELD_MACHINE = "MACHINE";
    }

    /// <summary>
    /// Column names of the settings of an EAP object.
    /// </summary>
    public static class EapObjectBaseEntity
    {
        public const string FIELD_DEVICE = "DEVICE";
        public const string FIELD_ONE_UP_ALL_UP = "ONE_UP_ALL_UP";
        public const string FIELD_OPTION = "OPTION";
        public const string FIELD_THRESHOLD = "THRESHOLD";
        public const string FIELD_WEIGHT = "WEIGHT";
    }

    /// <summary>
    /// Column names of an EAP object.
    /// </summary>
    public static class EAPObjectEntity
    {
        public const string FIELD_MOTHER_UUID = "MOTHER_UUID";
    }

    /// <summary>
    /// Column names of a rule of an EAP object.
    /// </summary>
    public static class EAPObjectRuleEntity
    {
        public const string FIELD_MOTHER_UUID = "MOTHER_UUID";
        public const string FIELD_RULE = "RULE";
        public const string FIELD_TOOLSET = "TOOLSET";
        public const string FIELD_USE_OUTSTANDING_EVENT = "USE_OUTSTANDING_EVENT";
        public const string FIELD_WEIGHT = "WEIGHT";
    }

    /// <summary>
    /// Column names of an internet object.
    /// </summary>
    public static class InternetObjectEntity
    {
        public const string FIELD_MOTHER_UUID = "MOTHER_UUID";
    }

    /// <summary>
    /// Column names of a URL of an internet object.
    /// </summary>
    public static class InternetObjectUrlEntity
    {
        public const string FIELD_RANK = "RANK";
        public const string FIELD_URL = "URL";
    }
}
