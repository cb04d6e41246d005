/*
 * Gives each WebDefender rule kind a type of its own: every class here derives from
 * OmegaSDKRuleTable and adds no members, so all kinds share the same columns and differ only by
 * type, which PelvatraOmegaWebDefender_DataContext turns into a DISCRIMINATOR value in one table.
 */
namespace PelvatraOmegaWebDefender_DATA.Models
{
    /// <summary>
    /// Each class below is paired with its own DISCRIMINATOR value in OnModelCreating, and a kind
    /// added here belongs in that list as well.
    /// </summary>
    public class OmegaSDKRuleIISWebsiteAvailabilityTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleIISWebsiteResponseTimeTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleIISWebsiteErrorCodeCheckTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleIISApplicationPoolAvailabilityTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleIISWorkerProcessCPUUsageTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleIISWorkerProcessCountTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleIISWorkerProcessStatusTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleServerUptimeTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleIdleWorkersTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleBusyWorkersTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleTotalAccessTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleRequestPerSecondTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleBytesPerSecondTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleWebsiteAvailabilityTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleWebsiteResponseTimeTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleWebsiteReliabilityTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleEmailPerformanceTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRuleFTPSiteTable : OmegaSDKRuleTable
    {
    }

    public class OmegaSDKRulePerfTable : OmegaSDKRuleTable
    {
    }
}
