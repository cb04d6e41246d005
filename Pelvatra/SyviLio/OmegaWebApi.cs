/*
 * Computes a checksum for an SDK rule table by testing its runtime type against twelve rule table
 * types and calling that type's own calculateCheckSum. Types matching none of them raise a
 * MyUserException. OmegaWebApi is only declared here, with no members.
 */
using log4net;
using PelvatraOmegaCommon;
using PelvatraCommon;
using RalriTor;
using PelvatraDbAudit;
using PelvatraOmegaforVMware_DATA.Models;

namespace SyviLio
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
    }

    static class MySDKRuleExtension
    {
        /// <summary>
        /// The checks run in order and the first match returns, so if one listed type derives from
        /// another, the earlier check decides which calculateCheckSum runs. A null rule fails every
        /// is test.
        /// </summary>
        public static string calculateCheckSum<T>(this T rule) where T : OmegaSDKRuleTable
        {
            if (rule is OmegaSDKRulePSTable)
            {
                // The cast lets the call resolve against the matched type instead of the generic
                // T; after a successful is test, as cannot yield null here.
                return (rule as OmegaSDKRulePSTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleVMwarePerformanceTable)
            {
                return (rule as OmegaSDKRuleVMwarePerformanceTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleVMwareSummaryTable)
            {
                return (rule as OmegaSDKRuleVMwareSummaryTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleHostStatusTable)
            {
                return (rule as OmegaSDKRuleHostStatusTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleVMwareStatusTable)
            {
                return (rule as OmegaSDKRuleVMwareStatusTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleHardwareStatusTable)
            {
                return (rule as OmegaSDKRuleHardwareStatusTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleSnapshotTable)
            {
                return (rule as OmegaSDKRuleSnapshotTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleVersionAndPatchTable)
            {
                return (rule as OmegaSDKRuleVersionAndPatchTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRulevCenterIdleSessionTable)
            {
                return (rule as OmegaSDKRulevCenterIdleSessionTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleGuestToolTable)
            {
                return (rule as OmegaSDKRuleGuestToolTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleDatastoreVolumeTable)
            {
                return (rule as OmegaSDKRuleDatastoreVolumeTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleDatastoreVisibilityTable)
            {
                return (rule as OmegaSDKRuleDatastoreVisibilityTable).calculateCheckSum();
            }
            // Reached for null or for any rule type not listed above, so a new rule type needs its
            // own branch before this line.
            throw new MyUserException("Not implemented");
        }
    }
}
