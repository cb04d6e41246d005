/*
 * Part of OmegaWebApi that works with typed web-monitoring rules, each kind named by a GUID.
 * GetATFolderName turns a rule kind into its folder path under "\Pelvatra Sentry Rules\" and
 * stores the result in a dictionary the caller owns, so a kind is looked up only once. Each
 * Fill...RuleInfo method reads columns by name from cache.dictCol2Val through DictEx and writes
 * them into the fields of one SDK rule type. What a missing column or a non-numeric THRESHOLD
 * gives depends on DictEx.GetStringValue and DictEx.GetIntValue.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using PelvatraOmegaCommon.Omega;
using PelvatraOmegaWebDefenderMarshal;
using PelvatraOmegaWebDefender_DATA.Models;

namespace FenvaNix
{
    /// <summary>
    /// The web API of Pelvatra Omega for WebDefender, hosted by the Omega service.
    /// </summary>
    public partial class OmegaWebApi
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly OmegaWebApiHost _host;

        // Top folder of each typed rule kind in Pelvatra Sentry; the performance counter kinds
        // share one.
        private static readonly Dictionary<Guid, string> atFolders = new Dictionary<Guid, string>
        {
            { Guid.Parse("679ef2fd-38d1-476d-9fe4-a9518a7d45dd"), "IIS Website Availability" },
            { Guid.Parse("cbe1fc37-ad83-4a69-a48c-e1093aedddff"), "IIS Web Site Response" },
            { Guid.Parse("48751896-a759-4ad8-a9bb-eb68b503a628"), "IIS Web Site Error Code Check" },
            { Guid.Parse("44767b3b-11d0-4e17-8bb8-35e373205481"), "IIS Application Pool" },
            { Guid.Parse("e2a4a337-127d-4c25-8a15-7b28a4f35a6c"), "IIS Work Proc CPU Usage" },
            { Guid.Parse("654104eb-0654-4c52-bc72-b8295df6049b"), "IIS Work Proc Count" },
            { Guid.Parse("3b156577-1915-4523-877e-0296ee93ce30"), "IIS Work Proc Status" },
            { Guid.Parse("f8de2dca-2c63-4136-a709-1e500972017d"), "Apache Server Uptime" },
            { Guid.Parse("eb7075d0-01b2-48fa-a4ba-70dfe24e6cce"), "Apache Idle Workers" },
            { Guid.Parse("ae698de4-ef48-4ff1-a3cd-5c1067431b0c"), "Apache Busy Workers" },
            { Guid.Parse("6bc26fd3-7818-4a25-b591-04460ff72850"), "Apache Total Accesses" },
            { Guid.Parse("bdf75d51-a079-4848-8c9f-ab815f509091"), "Apache Requests Per Second" },
            { Guid.Parse("ee58fa52-a6f8-457f-bcbf-7ee732f263c4"), "Apache Bytes Per Second" },
            { Guid.Parse("5ee26424-8506-4ba9-ab34-a22777f56fe6"), "Website Availability" },
            { Guid.Parse("57b02a65-dc25-4781-a183-d398d19dac3d"), "Website Response" },
            { Guid.Parse("5020f367-5d34-4cb6-947e-f164510a587d"), "Website Reliability" },
            { Guid.Parse("3de7bafd-3e40-4a31-91ee-983be620239e"), "Email Performance" },
            { Guid.Parse("d4e42c7e-b6aa-470f-afad-fbd64e2f045b"), "FTP Site Performance" },
        };

        /// <summary>
        /// Only stores the host; no other setup happens when the object is built.
        /// </summary>
        public OmegaWebApi(OmegaWebApiHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The Pelvatra Sentry folder that holds the rules of ruleType, kept in rulePath once
        /// found.
        /// </summary>
        private string GetATFolderName(Guid ruleType, ref Dictionary<Guid, string> rulePath)
        {
            // Example: 5ee26424-... gives "\Pelvatra Sentry Rules\Website Availability", and a
            // GUID that atFolders lacks gives "\Pelvatra Sentry Rules\Performance". rulePath is
            // changed in place, and a null rulePath throws at the first TryGetValue.
            string folder;
            // An entry already in rulePath wins over atFolders, so a caller that seeds rulePath
            // with its own path gets that path back unchanged.
            if (!rulePath.TryGetValue(ruleType, out folder))
            {
                if (!atFolders.TryGetValue(ruleType, out folder))
                    folder = "Performance";
                // The prefix is added before the value is stored, so a later hit in rulePath
                // returns the full path and never adds the prefix twice.
                folder = @"\Pelvatra Sentry Rules\" + folder;
                // The indexer adds the entry or replaces it, so a duplicate key cannot throw here.
                rulePath[ruleType] = folder;
            }
            return folder;
        }

        private void FillIISWebsiteAvailabilityRuleInfo(RSCache cache, OmegaSDKRuleIISWebsiteAvailabilityTable rule)
        {
            // Only SITE is read; this rule type gets no threshold.
            rule.site = DictEx.GetStringValue(cache.dictCol2Val, "SITE");
        }

        private void FillIISWebsiteResponseTimeRuleInfo(RSCache cache, OmegaSDKRuleIISWebsiteResponseTimeTable rule)
        {
            rule.site = DictEx.GetStringValue(cache.dictCol2Val, "SITE");
            // THRESHOLD goes through GetIntValue, so it reaches the rule as an int, not as the
            // cached string.
            rule.threshold = DictEx.GetIntValue(cache.dictCol2Val, "THRESHOLD");
        }

        private void FillIISWebsiteErrorCodeCheckRuleInfo(RSCache cache, OmegaSDKRuleIISWebsiteErrorCodeCheckTable rule)
        {
            rule.site = DictEx.GetStringValue(cache.dictCol2Val, "SITE");
            // The ERROR_CODES column goes into the keywords field; the column name and the field
            // name differ.
            rule.keywords = DictEx.GetStringValue(cache.dictCol2Val, "ERROR_CODES");
        }

        private void FillIISApplicationPoolAvailabilityRuleInfo(RSCache cache, OmegaSDKRuleIISApplicationPoolAvailabilityTable rule)
        {
            // The application pool rules read APP_POOL where the site rules read SITE.
            rule.app_pool = DictEx.GetStringValue(cache.dictCol2Val, "APP_POOL");
        }

        private void FillIISWorkerProcessCPUUsageRuleInfo(RSCache cache, OmegaSDKRuleIISWorkerProcessCPUUsageTable rule)
        {
            rule.app_pool = DictEx.GetStringValue(cache.dictCol2Val, "APP_POOL");
            rule.threshold = DictEx.GetIntValue(cache.dictCol2Val, "THRESHOLD");
        }

        private void FillIISWorkerProcessCountRuleInfo(RSCache cache, OmegaSDKRuleIISWorkerProcessCountTable rule)
        {
            rule.app_pool = DictEx.GetStringValue(cache.dictCol2Val, "APP_POOL");
            rule.threshold = DictEx.GetIntValue(cache.dictCol2Val, "THRESHOLD");
        }

        private void FillIISWorkerProcessStatusRuleInfo(RSCache cache, OmegaSDKRuleIISWorkerProcessStatusTable rule)
        {
            rule.app_pool = DictEx.GetStringValue(cache.dictCol2Val, "APP_POOL");
        }

        /// <summary>
        /// The Apache rules read a URL column, not SITE or APP_POOL, and fill the generic
        /// ServerUptime, IdleWorkers and similar SDK types.
        /// </summary>
        private void FillApacheServerUptimeRuleInfo(RSCache cache, OmegaSDKRuleServerUptimeTable rule)
        {
            rule.url = DictEx.GetStringValue(cache.dictCol2Val, "URL");
            rule.threshold = DictEx.GetIntValue(cache.dictCol2Val, "THRESHOLD");
        }

        private void FillApacheIdleWorkersRuleInfo(RSCache cache, OmegaSDKRuleIdleWorkersTable rule)
        {
            rule.url = DictEx.GetStringValue(cache.dictCol2Val, "URL");
            rule.threshold = DictEx.GetIntValue(cache.dictCol2Val, "THRESHOLD");
        }

        private void FillApacheBusyWorkersRuleInfo(RSCache cache, OmegaSDKRuleBusyWorkersTable rule)
        {
            rule.url = DictEx.GetStringValue(cache.dictCol2Val, "URL");
            rule.threshold = DictEx.GetIntValue(cache.dictCol2Val, "THRESHOLD");
        }

        private void FillApacheTotalAccessRuleInfo(RSCache cache, OmegaSDKRuleTotalAccessTable rule)
        {
            rule.url = DictEx.GetStringValue(cache.dictCol2Val, "URL");
            rule.threshold = DictEx.GetIntValue(cache.dictCol2Val, "THRESHOLD");
        }

        private void FillApacheRequestPerSecondRuleInfo(RSCache cache, OmegaSDKRuleRequestPerSecondTable rule)
        {
            rule.url = DictEx.GetStringValue(cache.dictCol2Val, "URL");
            rule.threshold = DictEx.GetIntValue(cache.dictCol2Val, "THRESHOLD");
        }

        private void FillApacheBytesPerSecondRuleInfo(RSCache cache, OmegaSDKRuleBytesPerSecondTable rule)
        {
            rule.url = DictEx.GetStringValue(cache.dictCol2Val, "URL");
            rule.threshold = DictEx.GetIntValue(cache.dictCol2Val, "THRESHOLD");
        }

        private void FillWebsiteAvailabilityRuleInfo(RSCache cache, OmegaSDKRuleWebsiteAvailabilityTable rule)
        {
            rule.url = DictEx.GetStringValue(cache.dictCol2Val, "URL");
        }

        private void FillWebsiteResponseRuleInfo(RSCache cache, OmegaSDKRuleWebsiteResponseTimeTable rule)
        {
            rule.url = DictEx.GetStringValue(cache.dictCol2Val, "URL");
            rule.threshold = DictEx.GetIntValue(cache.dictCol2Val, "THRESHOLD");
        }

        private void FillWebsiteReliabilityRuleInfo(RSCache cache, OmegaSDKRuleWebsiteReliabilityTable rule)
        {
            rule.url = DictEx.GetStringValue(cache.dictCol2Val, "URL");
            // The KEYWORDS column goes into the same keywords field that the IIS error code rule
            // fills from ERROR_CODES.
            rule.keywords = DictEx.GetStringValue(cache.dictCol2Val, "KEYWORDS");
        }

        private void FillEmailPerformanceRuleInfo(RSCache cache, OmegaSDKRuleEmailPerformanceTable rule)
        {
            // The email and FTP rules read SERVER, not URL.
            rule.server = DictEx.GetStringValue(cache.dictCol2Val, "SERVER");
            rule.threshold = DictEx.GetIntValue(cache.dictCol2Val, "THRESHOLD");
        }

        private void FillFTPSiteRuleInfo(RSCache cache, OmegaSDKRuleFTPSiteTable rule)
        {
            rule.server = DictEx.GetStringValue(cache.dictCol2Val, "SERVER");
            rule.threshold = DictEx.GetIntValue(cache.dictCol2Val, "THRESHOLD");
        }
    }
}
