namespace PelvatraAtlas_DATA.Models
{
    // The kinds of CMDB-X node. They share VALNEVO_CMDBX_ENTITY, told apart by its DISCRIMINATOR
    // column (the class name in lower case without "Table").

    public class WindowServerTable : EntityTable
    {
    }

    public class UnixServerTable : EntityTable
    {
    }

    public class IpDeviceTable : EntityTable
    {
    }

    public class AS400ServerTable : EntityTable
    {
    }

    public class XenServerTable : EntityTable
    {
    }

    public class WindowClusterTable : EntityTable
    {
        /// <summary>
        /// CLUSTER_TYPE: 1 group, 2 network, 3 interface, 4 resource.
        /// </summary>
        public int? type { get; set; }
    }

    public class PrinterQueueTable : EntityTable
    {
    }

    public class VMwareObjectTable : EntityTable
    {
        /// <summary>
        /// VMWARE_TYPE, a PelvatraAtlasCommon.VMwareObjectType.
        /// </summary>
        public int? type { get; set; }

        /// <summary>
        /// ESX_LOGON_OPTION.
        /// </summary>
        public int? LogonOption { get; set; }
    }

    public class InternetObjectTable : EntityTable
    {
        /// <summary>
        /// INTERNET_OBJECT_TYPE: 0 URL, 1 mail, 2 FTP.
        /// </summary>
        public int? type { get; set; }
    }

    public class Office365Table : EntityTable
    {
    }

    public class AzureSQLMITable : EntityTable
    {
    }

    public class LinkTable : EntityTable
    {
    }

    public class EAPTable : EntityTable
    {
    }

    public class GenericObjectTable : EntityTable
    {
    }
}
