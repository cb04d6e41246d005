/*
 * Imports monitoring rule definitions from an XML export into the Entity Framework rule table and
 * reports what happened to each record. ImportATRules reads the records through RSCache.ReadXml
 * and filters them by the explicit, implicit, uuid and used-name lists. It then maps each
 * RULE_TYPE guid to a concrete rule entity through a switch, creating a new entity or reusing an
 * existing one of the same type. One DbContext serves the whole run, so after a per-record failure
 * DiscardPendingChanges rolls back tracked changes before a later SaveChanges can write them.
 * Counters, name maps and the source-to-target uuid list collect in an ImportBKUSummary that is
 * handed to _host.bku however the method ends.
 */
using System;
using System.Collections.Generic;
using PelvatraCommon;
using PelvatraOmegaCommon.Omega;
using log4net;
using PelvatraOmegaWebDefenderMarshal;
using PelvatraOmegaWebDefender_DAL;
using RalriTor;
using PelvatraOmegaWebDefender_DATA.Models;
using System.Data.Entity;
using System.Linq;
using PelvatraOmegaCommon;

namespace FenvaNix
{
    public partial class OmegaWebApi : PelvatraCommon.MyMarshalByRefObject, PelvatraOmegaCommon.OmegaWebApiInterface
    {
        /// <summary>
        /// Returns the shared context to its last saved state without touching the database, so a
        /// record that failed midway leaves nothing behind for the next SaveChanges. Entries that
        /// are Unchanged or Detached need no work and are filtered out first.
        /// </summary>
        private static void DiscardPendingChanges(DbContext context)
        {
            // The matching entries are copied with ToList, so the loop walks a fixed snapshot
            // while the states of those same entries are changed inside it.
            foreach (var entry in context.ChangeTracker.Entries().Where(e => e.State != EntityState.Unchanged && e.State != EntityState.Detached).ToList())
            {
                // A newly added entity was never stored, so detaching it simply drops the pending
                // insert. Marking it Unchanged instead would leave an object the context treats as
                // already present in the database.
                if (entry.State == EntityState.Added)
                    entry.State = EntityState.Detached;
                else
                {
                    // Modified entries get their original values copied back before being marked
                    // Unchanged, so the in-memory object matches the stored row again. Deleted
                    // entries also take this branch but skip the copy and just become Unchanged,
                    // which cancels the pending delete.
                    if (entry.State == EntityState.Modified)
                        entry.CurrentValues.SetValues(entry.OriginalValues);
                    entry.State = EntityState.Unchanged;
                }
            }
        }

        /// <summary>
        /// Returns true when the loop over all records finishes and false when an exception escapes
        /// it; per-record failures are counted but do not change the result. bOverwrite lets
        /// existing rules with the same name be refilled, and bSimulate counts and logs without
        /// calling SaveChanges. A non-null explictObjects acts as a whitelist of names.
        /// implicitObjects adds names that are included but never overwrite an existing rule.
        /// Comparisons of names against these lists ignore case.
        /// </summary>
        public bool ImportATRules(string xmlPath, bool bOverwrite, bool bSimulate, List<String> usedRuleNames, List<Guid> excludeUuids, List<string> explictObjects, List<string> implicitObjects)
        {
            // Target folder uuids: each supported switch case stores one of these in folderUuid,
            // for the rule and for its mapping entry. All three performance regions share
            // rodid_DayPerf, while every other supported type uses a folder of its own.
            Guid rodid_DayPerf              =       Guid.Parse("7469D352-ED36-436E-8EEC-5BF2A80D0CC4");

            Guid rodid_WebsiteAvailability  =       Guid.Parse("5E280CB2-96F3-4CFB-A8AC-49A489AB187F");
            Guid rodid_WebsiteResponse      =       Guid.Parse("5E698ED3-87A3-430A-9E0F-7BCC35DB6A20");
            Guid rodid_WebsiteReliabilty    =       Guid.Parse("DA1A9D45-F929-4BBD-AD32-F59FFEC11B9D");

            Guid rodid_IisAvailability      =       Guid.Parse("412F2A97-C404-4C69-95CE-E21C5829E8F0");
            Guid rodid_IisResponse          =       Guid.Parse("703C7518-C896-4130-9885-06753C3E8CAB");
            Guid rodid_IisErrorCheck        =       Guid.Parse("1ED1E074-D015-41EB-92F2-B4ED2C8D3566");

            Guid rodid_ApacheUptime         =       Guid.Parse("4F9FCCDE-825B-41CE-8A4F-15846F1319F3");
            Guid rodid_ApacheIdle           =       Guid.Parse("5463D6A7-552D-4C6B-836E-70ABD874582B");
            Guid rodid_ApacheBusy           =       Guid.Parse("C5EFBBE5-BA72-461E-9180-1ADAD4BC0D0C");
            Guid rodid_ApacheAccess         =       Guid.Parse("0CEA40EE-3E86-4580-96F2-AE24B304FF9D");
            Guid rodid_ApacheReq            =       Guid.Parse("0186A1D6-9539-4654-A17A-4298440B56F6");
            Guid rodid_ApacheByte           =       Guid.Parse("32687362-296F-4D2F-8A78-8F70AC3D688F");

            Guid rodid_EmailPerf            =       Guid.Parse("C6A37DCD-4628-42CF-8778-F1C8E0DA5870");
            Guid rodid_FTPPerf              =       Guid.Parse("1420861D-21C9-45A5-BF52-ED3DF673F264");

            Guid rodid_W3PoolAvail          =       Guid.Parse("F8B6B5DD-C2E2-4ED2-A27E-AAA41E80A510");
            Guid rodid_W3CPUUsage           =       Guid.Parse("61157844-0AC0-4789-805D-71AD237D60F7");
            Guid rodid_W3Count              =       Guid.Parse("023FFC42-9375-4306-ABE2-8FCF7DF40DCB");
            Guid rodid_W3Status             =       Guid.Parse("23836434-5659-438E-85B8-3CE4FDB37D6D");
            #region Local Var
            // Collects every counter and list for this run. It is created before the try so the
            // finally block can publish it even when the import aborts partway.
            ImportBKUSummary bku = new ImportBKUSummary();

            // Exceptions thrown outside the per-record try blocks, such as from reading the XML or
            // from a malformed RULE_TYPE, land in the catch below and end the whole import.
            try
            {
                log.InfoFormat("Reading Pelvatra Sentry Rules...");

                // Counts records whose fill threw or that went on to the save step, whether that
                // save succeeded or not. Excluded, skipped, unmatched and unknown-type records are
                // not counted. The count feeds only the closing log message.
                int index = 0;

                // The context stays open for the whole loop and is disposed when the loop ends.
                // Before any record is read, bku.definedRules is seeded with the name of every
                // rule already in the table, keyed by its upper-case form and mapped to the stored
                // spelling.
                using (var pelvatraOmegaWebDefender_dataContext = PelvatraOmegaWebDefender_COPIA.GetDbContext(null))
                {
                    (from m in pelvatraOmegaWebDefender_dataContext.omegasdkrules select m.name).ToList().ForEach(m => bku.definedRules[m.ToUpper()] = m);

                    // Any rule type guid listed here is counted as skipped and logged as not
                    // supported, before any database lookup. As written the array holds no
                    // entries, so that check passes every record through.
                    Guid[] excludeRuleTypes = new Guid[]
                    {
                    };

                    // Passed by ref to GetATFolderName for every record that gets past the switch.
                    // Because the dictionary lives outside the loop, whatever that method stores
                    // in it is kept across records.
                    Dictionary<Guid, string> rulePath = new Dictionary<Guid, string>();

                    // Each cache item is one source record, exposing its column values in
                    // dictCol2Val and its source uuid.
                    foreach (var cache in RSCache.ReadXml(xmlPath))
                    {
                        Guid ruleType;

                        var name = cache.dictCol2Val["NAME"];
                        // orgname keeps the name as read; name is never changed in this method, so
                        // both hold the same text. orgname is the value checked against
                        // usedRuleNames and used as the definedRules key for new rules.
                        var orgname = name;
                        // include is three-valued: null when no explicit list was passed,
                        // otherwise true or false depending on whether the list holds the name,
                        // ignoring case. For example, with explictObjects ["Site A"], a record
                        // named "site a" gets true and one named "Site B" gets false.
                        bool? include = explictObjects == null ? (bool?)null : explictObjects.Any(m => String.Compare(m, name, true) == 0);
                        // A name in implicitObjects forces inclusion even when the explicit list
                        // rejects it. It also makes an existing rule of that name be skipped
                        // rather than overwritten, even with bOverwrite set.
                        bool implicitMatch = implicitObjects != null && implicitObjects.Any(m => String.Compare(m, name, true) == 0);

                        if (implicitMatch)
                            include = true;

                        // Only a definite false is dropped here. It is counted in bku.excluded and
                        // logged as IGNORED, unlike the EXCLUDED message of the uuid check below.
                        if (include == false)
                        {
                            bku.excluded++;
                            log.InfoFormat("IGNORED - {0}", name);
                            continue;
                        }

                        // Uuid exclusion only applies when no include decision was made (include is
                        // null). It needs all three conditions: excludeUuids contains the source
                        // uuid, usedRuleNames is non-null, and the name is absent from
                        // usedRuleNames. A null excludeUuids makes the comparison false, so
                        // nothing is excluded.
                        if (include != true && excludeUuids?.IndexOf(cache.uuid) >= 0 && usedRuleNames != null && !usedRuleNames.Any(m => String.Compare(m, orgname, true) == 0))
                        {
                            bku.excluded++;
                            log.InfoFormat("EXCLUDED - {0}", name);
                            continue;
                        }

                        // Stays Guid.Empty until a supported case assigns the folder. Every case
                        // that leaves it empty continues to the next record before the value is
                        // used.
                        Guid folderUuid = Guid.Empty;
                        // If the value does not parse as a Guid, Guid.Parse throws. This line lies
                        // outside the per-record try, so the exception reaches the outer catch and
                        // stops the whole import with a false result instead of failing just this
                        // record.
                        ruleType = Guid.Parse(DictEx.GetStringValue(cache.dictCol2Val, "RULE_TYPE"));

                        // Checked before the name lookup, so a listed type costs no database query
                        // and never reaches the switch.
                        if (excludeRuleTypes.Any(m => m == ruleType))
                        {
                            bku.skipped++;
                            log.WarnFormat("SKIPPED - {0} (Migration Not Supported)", name);
                            continue;
                        }

                        // The name lookup also runs outside the per-record try, so an error here
                        // ends the import. A rule found by name is refilled if the checks below
                        // let it through; otherwise the switch builds a new entity.
                        var rule = pelvatraOmegaWebDefender_dataContext.GetRuleByName(name);
                    
                        // Because | binds tighter than &&, this reads rule != null && (!bOverwrite
                        // | implicitMatch). An existing rule is skipped when overwriting is off,
                        // or when its name came from implicitObjects even with overwriting on. A
                        // missing rule always goes on to be created.
                        if (rule != null && !bOverwrite | implicitMatch)
                        {
                            bku.skipped++;
                            log.InfoFormat("SKIPPED - {0} (Existing)", name);
                            continue;
                        }

                        // Fixed before the switch reassigns rule, so it records whether this
                        // record creates or updates. It then steers the counters, the log wording
                        // and the Add call after the switch.
                        bool isRuleNew = (rule == null);

                        // Any exception from building or filling the rule is caught below as a
                        // per-record failure. The continue statements inside the switch leave this
                        // record and move to the next XML record, not just out of the switch.
                        try
                        {

                           // Guid.ToString() yields the lowercase hyphenated form, which is why
                           // every case label is written that way. A RULE_TYPE stored in upper
                           // case still parses and then matches its lowercase label.
                           switch (ruleType.ToString())
                            {

                                #region IIS Website Availability
                                // Each single-type case follows one pattern. A new rule gets a
                                // fresh uuid, the record's name and the type's folder. An existing
                                // rule must already be this entity type; otherwise the record is
                                // logged as unmatched and dropped without touching any counter.
                                // Base fields are filled first, then the type-specific fill
                                // receives rule cast to the case's type.
                                case "679ef2fd-38d1-476d-9fe4-a9518a7d45dd":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleIISWebsiteAvailabilityTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_IisAvailability;
                                    }
                                    else
                                    {
                                        // The is check keeps a same-named rule of another type
                                        // away from the fill method below, where the as-cast would
                                        // otherwise hand it null.
                                        if (!(rule is OmegaSDKRuleIISWebsiteAvailabilityTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_IisAvailability;
                                    }

                                    // FillRuleBaseInfo runs before the type-specific fill, and
                                    // both run inside the per-record try, so a throw from either
                                    // leaves the rule unsaved and counted as failed.
                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillIISWebsiteAvailabilityRuleInfo(cache, rule as OmegaSDKRuleIISWebsiteAvailabilityTable);

                                break;
                                #endregion
                                #region IIS Web Site Response
                                // Same pattern as the case above, with the response-time entity,
                                // its own folder uuid and its own fill method.
                                case "cbe1fc37-ad83-4a69-a48c-e1093aedddff":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleIISWebsiteResponseTimeTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_IisResponse;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleIISWebsiteResponseTimeTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_IisResponse;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillIISWebsiteResponseTimeRuleInfo(cache, rule as OmegaSDKRuleIISWebsiteResponseTimeTable);

                                break;
                                #endregion
                                #region IIS Web Site Error Code Check
                                case "48751896-a759-4ad8-a9bb-eb68b503a628":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleIISWebsiteErrorCodeCheckTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_IisErrorCheck;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleIISWebsiteErrorCodeCheckTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_IisErrorCheck;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillIISWebsiteErrorCodeCheckRuleInfo(cache, rule as OmegaSDKRuleIISWebsiteErrorCodeCheckTable);

                                    break;
                                #endregion
                                #region IIS Application Pool
                                case "44767b3b-11d0-4e17-8bb8-35e373205481":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleIISApplicationPoolAvailabilityTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_W3PoolAvail;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleIISApplicationPoolAvailabilityTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_W3PoolAvail;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillIISApplicationPoolAvailabilityRuleInfo(cache, rule as OmegaSDKRuleIISApplicationPoolAvailabilityTable);

                                    break;
                                #endregion
                                #region IIS Work Proc CPU Usage
                                // Same create-or-check pattern. Only the entity type, the folder
                                // uuid and the fill method differ from the other single-type
                                // cases.
                                case "e2a4a337-127d-4c25-8a15-7b28a4f35a6c":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleIISWorkerProcessCPUUsageTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_W3CPUUsage;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleIISWorkerProcessCPUUsageTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_W3CPUUsage;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillIISWorkerProcessCPUUsageRuleInfo(cache, rule as OmegaSDKRuleIISWorkerProcessCPUUsageTable);

                                    break;
                                #endregion
                                #region IIS Work Proc Count
                                case "654104eb-0654-4c52-bc72-b8295df6049b":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleIISWorkerProcessCountTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_W3Count;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleIISWorkerProcessCountTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_W3Count;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillIISWorkerProcessCountRuleInfo(cache, rule as OmegaSDKRuleIISWorkerProcessCountTable);

                                    break;
                                #endregion
                                #region IIS Work Proc Status
                                case "3b156577-1915-4523-877e-0296ee93ce30":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleIISWorkerProcessStatusTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_W3Status;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleIISWorkerProcessStatusTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_W3Status;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillIISWorkerProcessStatusRuleInfo(cache, rule as OmegaSDKRuleIISWorkerProcessStatusTable);
                                    
                                    break;
                                #endregion
                                #region Apache Server Uptime
                                // The Apache cases repeat the same pattern, each with its own
                                // entity type, folder uuid and fill method.
                                case "f8de2dca-2c63-4136-a709-1e500972017d":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleServerUptimeTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_ApacheUptime;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleServerUptimeTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_ApacheUptime;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillApacheServerUptimeRuleInfo(cache, rule as OmegaSDKRuleServerUptimeTable);

                                    break;
                                #endregion
                                #region Apache Idle Workers
                                case "eb7075d0-01b2-48fa-a4ba-70dfe24e6cce":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleIdleWorkersTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_ApacheIdle;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleIdleWorkersTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_ApacheIdle;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillApacheIdleWorkersRuleInfo(cache, rule as OmegaSDKRuleIdleWorkersTable);

                                    break;
                                #endregion
                                #region Apache Busy Workers
                                case "ae698de4-ef48-4ff1-a3cd-5c1067431b0c":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleBusyWorkersTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_ApacheBusy;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleBusyWorkersTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_ApacheBusy;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillApacheBusyWorkersRuleInfo(cache, rule as OmegaSDKRuleBusyWorkersTable);

                                    break;
                                #endregion
                                #region Apache Total Accesses
                                case "6bc26fd3-7818-4a25-b591-04460ff72850":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleTotalAccessTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_ApacheAccess;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleTotalAccessTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_ApacheAccess;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillApacheTotalAccessRuleInfo(cache, rule as OmegaSDKRuleTotalAccessTable);

                                    break;
                                #endregion
                                #region Apache Requests Per Second
                                case "bdf75d51-a079-4848-8c9f-ab815f509091":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleRequestPerSecondTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_ApacheReq;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleRequestPerSecondTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_ApacheReq;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillApacheRequestPerSecondRuleInfo(cache, rule as OmegaSDKRuleRequestPerSecondTable);

                                    break;
                                #endregion
                                #region Apache Bytes Per Second
                                case "ee58fa52-a6f8-457f-bcbf-7ee732f263c4":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleBytesPerSecondTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_ApacheByte;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleBytesPerSecondTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_ApacheByte;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillApacheBytesPerSecondRuleInfo(cache, rule as OmegaSDKRuleBytesPerSecondTable);

                                    break;
                                #endregion


                                #region Website Availability
                                // The website, email and FTP cases below follow the same
                                // single-type pattern as the IIS and Apache cases.
                                case "5ee26424-8506-4ba9-ab34-a22777f56fe6":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleWebsiteAvailabilityTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_WebsiteAvailability;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleWebsiteAvailabilityTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_WebsiteAvailability;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillWebsiteAvailabilityRuleInfo(cache, rule as OmegaSDKRuleWebsiteAvailabilityTable);

                                    break;
                                #endregion
                                #region Website Response
                                case "57b02a65-dc25-4781-a183-d398d19dac3d":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleWebsiteResponseTimeTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_WebsiteResponse;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleWebsiteResponseTimeTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_WebsiteResponse;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillWebsiteResponseRuleInfo(cache, rule as OmegaSDKRuleWebsiteResponseTimeTable);

                                    break;
                                #endregion
                                #region Website Reliability
                                case "5020f367-5d34-4cb6-947e-f164510a587d":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleWebsiteReliabilityTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_WebsiteReliabilty;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleWebsiteReliabilityTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_WebsiteReliabilty;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillWebsiteReliabilityRuleInfo(cache, rule as OmegaSDKRuleWebsiteReliabilityTable);

                                    break;
                                #endregion


                                #region Email Performance
                                case "3de7bafd-3e40-4a31-91ee-983be620239e":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleEmailPerformanceTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_EmailPerf;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleEmailPerformanceTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_EmailPerf;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillEmailPerformanceRuleInfo(cache, rule as OmegaSDKRuleEmailPerformanceTable);

                                    break;
                                #endregion
                                #region FTP Site Performance
                                case "d4e42c7e-b6aa-470f-afad-fbd64e2f045b":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRuleFTPSiteTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_FTPPerf;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRuleFTPSiteTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_FTPPerf;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    FillFTPSiteRuleInfo(cache, rule as OmegaSDKRuleFTPSiteTable);

                                    break;
                                #endregion



                                #region AT Performance (IIS Web Service)
                                // Several rule type guids share this region, and every one of them
                                // takes the same path into a single OmegaSDKRulePerfTable entity
                                // in the rodid_DayPerf folder. The string passed to ImportPerf is
                                // the only thing that differs between the three performance
                                // regions.
                                case "3bc625bf-57af-4335-9618-5809c6c0f15c":
                                case "5cbf82d9-ecb6-4bdc-a954-1a2e016c2fdf":
                                case "d505b419-00a4-4514-9b2f-ba7461e84e5f":
                                case "c8903c6a-6e44-4aeb-a937-f2f130d31052":
                                case "59829108-1eaf-4191-ab63-dc93fa244d4c":
                                case "386d7e8a-6755-4efd-8444-d8d1af382a1e":
                                case "2837f77f-60e5-4b62-9067-9f7566e4589c":
                                case "1c154e37-f523-4cd7-ad7d-a30b0437593d":
                                case "b339741f-f151-4141-93b2-3934c4d5020e":
                                case "a22c5cb5-2f30-4cf3-9eda-ddc24ec0da56":
                                case "7b890fed-3199-47e3-b96c-1546c8946741":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRulePerfTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_DayPerf;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRulePerfTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_DayPerf;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    // ImportPerf also receives the context. A false return is
                                    // turned into MyUserException so it reaches the per-record
                                    // catch, where it is counted as a failure and any pending
                                    // changes are discarded.
                                    if (!cache.ImportPerf(rule, pelvatraOmegaWebDefender_dataContext, "IIS Web Service Rule"))
                                        throw new MyUserException("Bad Definition");

                                break;
                                #endregion
                                #region AT Performance (IIS Cache)
                                case "cc2030e1-e6e3-4977-ac7d-54fc72323db6":
                                case "fd8bd1c5-0e0c-4d18-9d5e-ec363b911def":
                                case "b1288a42-d52a-406f-bcd9-9960e4f09ca7":
                                case "b9e83724-29b1-4380-8615-27e9bbfa8c77":
                                case "0ff1ef4f-6372-4600-880b-8ce90678e000":
                                case "19530f4e-a630-4616-bf11-2484fff5e746":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRulePerfTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_DayPerf;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRulePerfTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_DayPerf;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    // The label passed to ImportPerf is the only difference from
                                    // the IIS Web Service region above.
                                    if (!cache.ImportPerf(rule, pelvatraOmegaWebDefender_dataContext, "IIS Web Service Cache Rules"))
                                        throw new MyUserException("Bad Definition");

                                break;
                                #endregion
                                #region AT Performance (Other)
                                case "354ceb18-10c4-42fe-bd27-fa78106c5f24":
                                case "f55093d6-3c68-4e81-920f-a0d796bdd787":
                                case "caabea73-4fec-4404-9039-ea72666dc7ba":
                                case "9b454cc5-8545-4453-a6de-63bac32b7659":
                                case "8bdb4f59-a492-4923-95b2-43e202b73f46":
                                case "97d73e47-9b9f-400a-b43b-5789e86069e7":
                                case "086eab55-e522-4b43-849c-afe65dfbef13":
                                case "a6865be8-97d0-43df-af68-a62473fa2868":
                                case "a3f89149-b1a2-43c2-a031-58b5dd6f2738":
                                case "97783e97-ef2c-4f1d-bddf-a603c409b0a1":
                                case "a0e36a64-2c70-4b41-87d7-178ba91b32c3":
                                case "6f85a7fc-4dcf-45a3-b115-bb6bb1f43eca":
                                case "1b9f80bc-eec8-4c70-8ccf-4553879f394d":
                                case "23504625-d111-4cc3-bf4a-e94d62f41d35":
                                case "a0ee165e-7991-4894-83e4-170742685346":
                                case "6868a2c5-bd07-4601-b6da-7ebffbbad7ce":

                                    if (isRuleNew)
                                    {
                                        rule = new OmegaSDKRulePerfTable();
                                        rule.uuid = Guid.NewGuid();
                                        rule.name = name;
                                        folderUuid = rodid_DayPerf;
                                    }
                                    else
                                    {
                                        if (!(rule is OmegaSDKRulePerfTable))
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        folderUuid = rodid_DayPerf;
                                    }

                                    cache.FillRuleBaseInfo(rule, folderUuid);

                                    // A third label for ImportPerf; the create-or-check and
                                    // failure handling match the two regions above.
                                    if (!cache.ImportPerf(rule, pelvatraOmegaWebDefender_dataContext, "IIS W3SVC Rules"))
                                        throw new MyUserException("Bad Definition");

                                break;
                                #endregion


                                #region Powershell
                                // Records of this type are only listed by name in bku.ps. No rule
                                // is created, no counter moves and index does not advance.
                                case "9555e9d5-8deb-480a-80c1-fb44b9bc10b3":
                                    bku.ps.Add(name);
                                    continue;
                                #endregion
                                #region Service Down
                                // Both labels are collected by name in bku.down in the same way,
                                // again without creating a rule or moving a counter.
                                case "a019b95f-de17-41f3-aab3-cf7d43e0941e":
                                case "45cf0e1e-717c-4c12-9ff7-8a3237f46fe9":
                                    bku.down.Add(name);
                                    continue;
                                #endregion
                                #region Legacy
                                // These types are counted as skipped with a warning, the same
                                // outcome as a match in excludeRuleTypes.
                                case "ac226c63-c7b1-43d3-b829-1ac7c77d3c2e":
                                case "0171a7fe-8aca-45fb-bcbf-d68cbaf0027b":
                                case "c4a5bfbc-eea8-4c98-859f-9680d0335f3e":
                                case "e7b4b981-47d4-42ea-a23d-6ff0b58e425c":
                                case "09e5fc32-8e53-4247-a28c-61015da14f48":
                                case "7637c1b0-4eaa-4d29-99f4-e0d7d1fadc54":
                                case "2c252259-f24f-4439-833c-70e05c0263b6":
                                case "a8ea0ac1-10be-4ca0-bbf1-931b244e0af2":
                                case "61059140-8bea-43bc-9c53-896b0f7e926c":
                                    bku.skipped++;
                                    log.WarnFormat("SKIPPED - {0} (Migration Not Supported)", name);
                                    continue;
                                #endregion

                                // An unrecognised type is logged as an error and dropped without
                                // touching any counter. It therefore appears in none of the
                                // excluded, skipped or failed totals.
                                default:
                                    log.ErrorFormat("Unknown Pelvatra Sentry Ultra Rule Type ({0})", ruleType);
                                    continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure during the fill counts as failed and advances index.
                            // Pending changes are discarded so that anything the fill methods
                            // changed in the context is not written by the next record's
                            // SaveChanges. For an existing rule this also restores its stored
                            // values in the context.
                            bku.failed++;
                            index++;
                            DiscardPendingChanges(pelvatraOmegaWebDefender_dataContext);
                            log.ErrorFormat(" *** FAILED *** - {0} ({1})", name, ex.ExceptionSimpleToString());
                            continue;
                        }

                        // Only a new rule whose fill succeeded is added to the context, so a
                        // failed fill never leaves a new entity queued for insert.
                        if (isRuleNew)
                        {
                            // Registers the new name under its upper-case form, as the seeding at
                            // the start did for stored rules.
                            bku.definedRules[orgname.ToUpper()] = name;
                            pelvatraOmegaWebDefender_dataContext.omegasdkrules.Add(rule);
                        }

                        // Runs for every record that got past the switch, in simulation too, and
                        // before the save, so its result is recorded even if the save later fails.
                        var topFolderName = GetATFolderName(ruleType, ref rulePath);

                        // Adds one mapping entry per record that got past the switch, linking the
                        // source uuid and folder path to the target rule uuid and folder. It is
                        // added before the save, so a record whose save fails still has an entry
                        // in bku.gso.
                        bku.gso.Add(new ImportBKUGSO() 
                            { 
                                name = name,
                                AT_object_uuid = cache.uuid,
                                AT_object_folderPath = rule.folderPath,
                                AT_top_folderPath = topFolderName,
                                Omega_object_uuid = rule.uuid,
                                Omega_folder_uuid = folderUuid
                            });

                        try
                        {
                            // In simulation nothing is saved, yet a new rule was already added to
                            // the context above. It stays pending there until the context is
                            // disposed at the end of the loop.
                            if (bSimulate)
                            {
                                if (isRuleNew)
                                {
                                    bku.added++;
                                    log.InfoFormat("(Simulation) ADDED - {0}", name);
                                }
                                else
                                {
                                    bku.updated++;
                                    log.InfoFormat("(Simulation) UPDATED - {0}", name);
                                }
                            }
                            else
                            {
                                // The header is initialised and the checksum computed only after
                                // every field has been filled, so the stored checksum covers the
                                // final values. Moving these lines above the fill would leave the
                                // checksum out of step with the saved row.
                                rule.record_header.Initialize(false);
                                rule.record_header.md5_checksum = rule.calculateCheckSum();

                                // SaveChanges writes every pending change in the context, not just
                                // this rule. This is why the failure paths discard pending changes
                                // before the next record is processed.
                                pelvatraOmegaWebDefender_dataContext.SaveChanges();

                                if (isRuleNew)
                                {
                                    bku.added++;
                                    log.InfoFormat("ADDED - {0}", name);
                                }
                                else
                                {
                                    bku.updated++;
                                    log.InfoFormat("UPDATED - {0}", name);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // A save failure is added to the failed count and its pending changes
                            // are discarded, and index still advances below.
                            bku.failed++;
                            // Discarding here also removes a new rule queued by the Add above, so
                            // the next record's SaveChanges does not retry the failed insert.
                            DiscardPendingChanges(pelvatraOmegaWebDefender_dataContext);
                            log.ErrorFormat(" *** FAILED *** - {0} ({1})", name, ex.ExceptionSimpleToString());
                        }

                        // Reached by both successful and failed saves, in simulation as well, but
                        // never by a record that left through continue.
                        index++;
                    }

                    // Picks the wording of the closing message. {0:n0} prints the count with group
                    // separators under the current culture; for example, 1234 prints as 1,234
                    // under an English culture.
                    if (index >= 0)
                    {
                        if (index == 0)
                            log.Info("No records are imported");
                        else if (index == 1)
                            log.Info("One record are imported");
                        else
                            log.InfoFormat("Total of {0:n0} records are imported", index);
                    }
                }

                // Reached once every record has been handled, however many failed. The finally
                // block still runs before the value is returned.
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so callers see only the false return
                // and the partial summary.
                log.ErrorFormat("*** FAILED *** Importing Pelvatra Sentry Rules ({0})", ex.ExceptionSimpleToString());
            }
            finally
            {
                // Publishes a new ImportBKUSummary built from bku on success and on failure alike,
                // so the host sees the counts for all records handled before any abort.
                _host.bku = new ImportBKUSummary(bku);
            }

            // Reached only after the outer catch has logged an aborted import.
            return false;

            #endregion 
        }
    }
}
