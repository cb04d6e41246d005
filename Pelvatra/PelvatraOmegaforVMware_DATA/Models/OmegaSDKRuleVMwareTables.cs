using PelvatraCommon;
using RalriTor;

namespace PelvatraOmegaforVMware_DATA.Models
{
    /// <summary>
    /// Pelvatra Omega for VMware rule: a PowerShell script run against the vCenter.
    /// </summary>
    public class OmegaSDKRulePSTable : OmegaSDKRuleTable
    {
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// Pelvatra Omega for VMware rule: a performance counter of VMware objects.
    /// </summary>
    public class OmegaSDKRuleVMwarePerformanceTable : OmegaSDKRuleTable
    {
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// Pelvatra Omega for VMware rule: a value of the summary of VMware objects.
    /// </summary>
    public class OmegaSDKRuleVMwareSummaryTable : OmegaSDKRuleTable
    {
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// Pelvatra Omega for VMware rule: the connection state of ESX hosts.
    /// </summary>
    public class OmegaSDKRuleHostStatusTable : OmegaSDKRuleTable
    {
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// Pelvatra Omega for VMware rule: the overall status of VMware objects.
    /// </summary>
    public class OmegaSDKRuleVMwareStatusTable : OmegaSDKRuleTable
    {
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// Pelvatra Omega for VMware rule: the hardware sensors of ESX hosts.
    /// </summary>
    public class OmegaSDKRuleHardwareStatusTable : OmegaSDKRuleTable
    {
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// Pelvatra Omega for VMware rule: the age and count of virtual machine snapshots.
    /// </summary>
    public class OmegaSDKRuleSnapshotTable : OmegaSDKRuleTable
    {
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// Pelvatra Omega for VMware rule: the version and patch level of hosts and vCenter.
    /// </summary>
    public class OmegaSDKRuleVersionAndPatchTable : OmegaSDKRuleTable
    {
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// Pelvatra Omega for VMware rule: idle vCenter sessions.
    /// </summary>
    public class OmegaSDKRulevCenterIdleSessionTable : OmegaSDKRuleTable
    {
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// Pelvatra Omega for VMware rule: the guest tools of virtual machines.
    /// </summary>
    public class OmegaSDKRuleGuestToolTable : OmegaSDKRuleTable
    {
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// Pelvatra Omega for VMware rule: the free space of datastores.
    /// </summary>
    public class OmegaSDKRuleDatastoreVolumeTable : OmegaSDKRuleTable
    {
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// Pelvatra Omega for VMware rule: datastores no longer seen by their hosts.
    /// </summary>
    public class OmegaSDKRuleDatastoreVisibilityTable : OmegaSDKRuleTable
    {
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
