namespace PelvatraAtlasCommon
{
    /// <summary>
    /// Where a CMDB-X node is hosted (HOSTING_ENVIRONMENT).
    /// </summary>
    public enum HostingEnvironment
    {
        UNKNOWN = 0,
        MICROSOFTAZURE = 1,
        HYPERV = 2,
        VMWARE = 3,
        XENSERVER = 4
    }

    /// <summary>
    /// Kind of a VMware object in CMDB-X (its TYPE column).
    /// </summary>
    public enum VMwareObjectType : short
    {
        et_host = 0,
        et_datacenter = 1,
        et_cluster = 2,
        et_resourcepool = 3,
        et_vm = 4
    }
}
