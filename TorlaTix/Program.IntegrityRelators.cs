/*
 * Runs a series of integrity checks on relator configuration read from the Omega and GSO database
 * contexts, and records each finding as an IntegrityEntity in
 * GlobalVariables.g_integrity_entities. Every check takes the shared test counter by reference,
 * passes it to LogTestCase with a heading, and stamps its findings with that counter and
 * GlobalVariables.g_integrity_testgroup. Unless GlobalVariables.g_include_test_relator is set,
 * relators in test mode are skipped. The checks cover engines referenced by monitoring groups,
 * monitoring group SQL, relators with no nodes, escalation timing, auto resolution without
 * notification, and the inaccessible-node option. Each check catches its own exceptions and logs
 * them as fatal, so a failure ends only that check.
 */
using log4net;
using PelvatraOmega_DATA.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PelvatraOmega_DAL;
using PelvatraOmega_DATA;
using PelvatraCommon;
using PelvatraGSO_DAL;
using PelvatraWin32APIHelper;
using PelvatraGSOHelper;
using PelvatraOmegaRTInfo;
using PelvatraRTCore;
using PelvatraAtlas_DAL;
using PelvatraGSO_DATA.Models;
using PelvatraOmegaCommon;
using PelvatraAtlasCommon;
using PelvatraEngineCache;
using PelreVel;
using System.Data.SqlClient;
using log4net.Appender;
using System.Diagnostics;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// Validates every engine name that a relator's monitoring groups reference, meaning the
        /// main engine plus any comma-separated backups. Each name must match a known primary
        /// engine, secondary engine, secondary cluster or agent. One Error entity is added for each
        /// unknown name.
        /// </summary>
        static void TestInvalidEngine(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Invalid Generator Used In Relator");
            try
            {
                VendorInfo.GetVendors();

                // Get all Primary Engines defined in GSO
                List<string> list_primary_engines;

                using (var cxt = PelvatraGSO_COPIA.GetDbContext())
                {
                    // The primary engine names are copied into a list before the GSO context is
                    // disposed, so the Omega context below can use them.
                    list_primary_engines = cxt.omegamotors.Select(m => m.name).ToList<string>();

                }
                                
                // Get all Secondary generator clusters 
                Dictionary<string, string> dict_secondary_clusters = new Dictionary<string, string>();

                using (var cxt = PelvatraOmega_COPIA.GetDbContext())
                {
                    // Collect secondary engines into a cluster dictionary
                    foreach (var daughter in cxt.omegadaughters)
                    {
                        // The indexer overwrites on a duplicate daughter name instead of throwing,
                        // so the last row read wins.
                        dict_secondary_clusters[daughter.name] = daughter.cluster;
                    }

                    // Agent names are also accepted as valid engine names in the final fallback
                    // test.
                    List<string> list_agents = cxt.omegaagents.Select(m => m.name).ToList<string>();

                    // Relators are materialised with ToList before their monitoring groups are
                    // walked inside the open context.
                    foreach (var oRelator in cxt.omegarelators
                        .Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList())
                    {
                        foreach (var relatorMGroup in oRelator.omegarelatormgroups.ToList())
                        {
                            // The main engine always comes first. Backups are appended after it.
                            var v_engines = new List<string>() { relatorMGroup.engine };

                            if (!string.IsNullOrEmpty(relatorMGroup.backup_engines))
                            {
                                // Example: main "A" with backups "B, A" splits and trims to
                                // ["B","A"]. After AddRange and Distinct the list is ["A","B"].
                                // Distinct compares case-sensitively, so "a" and "A" both stay. An
                                // empty segment, as in "B,,C", yields an empty name that is
                                // checked like any other.
                                var v_backup_engines = Array.ConvertAll(relatorMGroup.backup_engines.Split(new char[] { ',' }),
                                delegate (string s) { return s.Trim(); }).ToList();

                                v_engines.AddRange(v_backup_engines);
                                v_engines = v_engines.Distinct().ToList();
                            }

                            // This flag covers one monitoring group, not the whole relator. A
                            // relator with several clean groups therefore logs the info line once
                            // per group.
                            bool bIsRelatorGood = true;

                            foreach (var engine in v_engines)
                            {

                                // These two exact-case placeholders are accepted without any
                                // lookup.
                                if (!(engine == @"{Dynamic}" || engine == @"{Pooled Primary Generator}"))
                                {

                                    // For example, "{Pooled Secondary Generator}:East" yields the
                                    // cluster name "East". That name must match one of the
                                    // daughter cluster values, ignoring case.
                                    if (engine.StartsWith(@"{Pooled Secondary Generator}:"))
                                    {
                                        string s_cluster_name = engine.Substring(@"{Pooled Secondary Generator}:".Length);

                                        // The cluster values are compared with ignoreCase true, so
                                        // "east" matches a stored "East".
                                        if (!dict_secondary_clusters.Values.ToList().Distinct().ToList().Any(m => string.Compare(m, s_cluster_name, true) == 0))
                                        {
                                            log.ErrorFormat("(Error) {0} - Secondary Generator Cluster '{1}' DOES NOT exist", oRelator.name, s_cluster_name);
                                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                            {
                                                TestCase = TestCount,
                                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                                Severity = "Error",
                                                Location = "Relator",
                                                ObjectName = oRelator.name,
                                                Keywords = "Secondary Generator,Pelvatra Advanced Clustering",
                                                Description = string.Format("Secondary Generator Cluster {0} DOES NOT exist", s_cluster_name)
                                            });

                                            // The loop keeps going, so every bad engine in the
                                            // same group is reported, not just the first.
                                            bIsRelatorGood = false;
                                        }
                                    }
                                    else if (!list_primary_engines.Any(x => string.Compare(x, engine, true) == 0) && !dict_secondary_clusters.Keys.ToList().Any(x => string.Compare(x, engine, true) == 0) && !list_agents.Any(x => string.Compare(x, engine, true) == 0))
                                    {
                                        log.ErrorFormat("(Error) {0} - Generator '{1}' DOES NOT exist", oRelator.name, engine);
                                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                        {
                                            TestCase = TestCount,
                                            TestGroup = GlobalVariables.g_integrity_testgroup,
                                            Severity = "Error",
                                            Location = "Relator",
                                            ObjectName = oRelator.name,
                                            Keywords = "Generator",
                                            Description = string.Format("Generator '{0}' DOES NOT exist", engine)
                                        });
                                        bIsRelatorGood = false;
                                    }
                                }

                            }// foreach

                            // The info line is logged only when no engine in this monitoring group
                            // failed.
                            if (bIsRelatorGood)
                            {
                                log.InfoFormat("{0} - ALL used Generators in Relator are defined", oRelator.name);
                            }
                        }
                    }
                }//using

            }//try
            catch (Exception oException)
            {
                // The exception is logged with the method name and stack trace and not rethrown.
                // Relators not yet visited are left unchecked.
                log.FatalFormat("Unhandled Exception in {0}: {1}",
                    MethodBase.GetCurrentMethod().Name,
                    oException.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", oException.StackTrace);
            }

        }

        /// <summary>
        /// Maps each monitoring group to the relators that use it. It then asks
        /// GetNodesOfMonitoringGroup, in alphabetical group order, whether each group's SQL is bad.
        /// One Error entity is added for each bad group, naming all relators that use it.
        /// </summary>
        static void TestBadSQLOfMGroup(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Empty Monitoring Group in Relator");

            try
            {
                // Keys are monitoring group names. Values are relator names in first-seen order,
                // with no repeats.
                var dict_mgroup2relator = new Dictionary<string, List<string>>();

                using (var cxt = PelvatraOmega_COPIA.GetDbContext())
                {

                    foreach (var relator in cxt.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList())
                        foreach (var relatorMGroup in relator.omegarelatormgroups.ToList())
                        {
                            List<string> temp;

                            // A group not yet in the map makes the indexer throw. The catch then
                            // creates and stores that group's list.
                            try
                            {
                                temp = dict_mgroup2relator[relatorMGroup.mgroup];
                            }
                            catch
                            {
                                temp = new List<string>();
                                dict_mgroup2relator[relatorMGroup.mgroup] = temp;
                            }

                            // IndexOf keeps a relator from being listed twice when it uses the
                            // same group in several of its monitoring groups.
                            if (temp.IndexOf(relator.name) < 0) { temp.Add(relator.name); }
                        }
                }

                // Stays true until the first bad group is found. It then decides whether the
                // all-clear line is logged.
                bool empty = true;

                // Iterating a SortedSet copy of the keys gives a stable alphabetical order for the
                // log and the entities.
                foreach (string s_mgroup_name in new SortedSet<string>(dict_mgroup2relator.Keys))
                {
                    var v_relator_using_mgroup = dict_mgroup2relator[s_mgroup_name];

                    bool bHasBadSQL;

                    string sParameter;
                    // This overload reports through bHasBadSQL whether the group's query is bad.
                    // sParameter is used only in the log line below, not in the entity.
                    s_mgroup_name.GetNodesOfMonitoringGroup(out bHasBadSQL, out sParameter);

                    if (bHasBadSQL)
                    {
                        // Example: group "G1" used by R1 and R2 logs "(Error) G1 - Bad SQL Query
                        // in Monitoring Group used by Relators: R1,R2", followed by sParameter on
                        // the next line. With one relator, placeholder {2} is empty and the word
                        // stays "Relator".
                        log.ErrorFormat("(Error) {0} - Bad SQL Query in Monitoring Group used by Relator{2}: {1}\r\n{3}\r\n", s_mgroup_name
                            , string.Join(",", v_relator_using_mgroup)
                            , v_relator_using_mgroup.Count > 1 ? "s" : ""
                            , sParameter);

                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                        {
                            TestCase = TestCount,
                            TestGroup = GlobalVariables.g_integrity_testgroup,
                            Severity = "Error",
                            Location = "Monitoring Group",
                            ObjectName = s_mgroup_name,
                            Keywords = "Monitoring Group,Relator",
                            Description = string.Format("Bad SQL Query in Monitoring Group used by Relator{1}: {0}",
                            string.Join(",", v_relator_using_mgroup), v_relator_using_mgroup.Count > 1 ? "s" : "")
                        });

                        // Recording even one bad group suppresses the summary info message.
                        empty = false;
                    }
                }


                if (empty)
                {
                    log.InfoFormat("All Used Monitoring Groups use properly defined SQL Queries");
                }

            }//try
            catch (Exception oException)
            {
                // The exception is logged as fatal and swallowed. Groups after the failing one are
                // not checked.
                log.FatalFormat("Unhandled Exception in {0}: {1}",
                    MethodBase.GetCurrentMethod().Name,
                    oException.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", oException.StackTrace);
            }

        }

        /// <summary>
        /// Warns about every relator whose monitoring groups, once excluded nodes are removed,
        /// yield no nodes at all. A relator with no monitoring groups also counts as empty, because
        /// isempty starts true.
        /// </summary>
        static void TestEmptyRelator(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Empty Relator");
            try
            {
                using (var cxt = PelvatraOmega_COPIA.GetDbContext())
                {
                    var v_listrelator = cxt.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList();

                    bool bAllGood = true;

                    foreach (var relator in v_listrelator)
                    {
                        bool isempty = true;

                        foreach (var relatorMGroup in relator.omegarelatormgroups.ToList())
                        {
                            // The node list returned here is changed in place by RemoveAll below.
                            var nodes = relatorMGroup.mgroup.GetNodesOfMonitoringGroup();

                            if (!string.IsNullOrEmpty(relatorMGroup.exclude_nodes))
                            {
                                // Exclusions are compared in upper case. Example: nodes
                                // ["web1","Web2"] with exclude_nodes "WEB1 , x" becomes
                                // ["WEB1","X"], leaving ["Web2"]. The count is 1, so the relator
                                // is not empty.
                                var exclude_nodes = Array.ConvertAll(relatorMGroup.exclude_nodes.Split(new char[] { ',' }),
                                delegate (string s) { return s.Trim().ToUpper(); }).ToList();
                                nodes.RemoveAll(m => exclude_nodes.Contains(m.ToUpper()));
                            }

                            if (nodes.Count > 0)
                            {
                                // One group with a node is enough. The break skips querying the
                                // relator's remaining groups.
                                isempty = false;
                                break;
                            }
                        }

                        if (isempty)
                        {
                            log.ErrorFormat("(Warning) {0} - No nodes are monitored by this Relator", relator.name);

                            // Each empty relator gets exactly one Warning entity, however many
                            // groups it has.
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Warning",
                                Location = "Relator",
                                ObjectName = relator.name,
                                Keywords = "Monitoring Group,Relator",
                                Description = string.Format("No nodes are monitored by this Relator")
                            });

                            bAllGood = false;
                        }
                    }

                    // The all-clear line is logged only when no relator was found empty.
                    if (bAllGood)
                    {
                        log.InfoFormat("Found No empty Relators");
                    }
                }

            }//try
            catch (Exception oException)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}",
                    MethodBase.GetCurrentMethod().Name,
                    oException.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", oException.StackTrace);
            }

        }

        /// <summary>
        /// Checks the escalations of relators that have any escalation firing in under 10 minutes.
        /// Exactly one entity is added per such relator: an Error if any escalation is at or below
        /// zero minutes, otherwise a Warning.
        /// </summary>
        static void TestShortEscalation(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Escalation Fire Too Soon");
            try
            {
                using (var cxt = PelvatraOmega_COPIA.GetDbContext())
                {
                    // The filter runs in the query. Escalations {5, 30} select the relator and
                    // give a Warning. {0, 15} gives an Error. {10, 20} is not selected at all.
                    var v_relators = cxt.omegarelators.Where(m => (m.testmode == false || GlobalVariables.g_include_test_relator) && m.omegarelatorescalations.Any(x => x.fire_after_minutes < 10)).ToList();

                    bool bAllGood = true;

                    foreach (var relator in v_relators)
                    {
                        // Zero or negative minutes takes priority over a merely short delay, even
                        // when both occur in the same relator.
                        if (relator.omegarelatorescalations.Any(m => m.fire_after_minutes <= 0))
                        {
                            log.ErrorFormat("(Error) {0} - This Production Relation Contains misconfigured escalation", relator.name);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "Relator",
                                ObjectName = relator.name,
                                Keywords = "Escalation,Relator",
                                Description = string.Format("Escalation is misconfigured")
                            });

                        }
                        else
                        {
                            log.ErrorFormat("(Warning) {0} - This Production Relation Contains escalation firing too soon", relator.name);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                Severity = "Warning",
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Location = "Relator",
                                ObjectName = relator.name,
                                Keywords = "Escalation,Relator",
                                Description = string.Format("Escalation is configured to fire too soon")
                            });
                        }

                        // Every selected relator produces a finding, so any match suppresses the
                        // all-clear line.
                        bAllGood = false;
                    }

                    if (bAllGood)
                    {
                        log.InfoFormat("Found No Relators with poorly configured Escalation");
                    }
                }

            }//try
            catch (Exception oException)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}",
                    MethodBase.GetCurrentMethod().Name,
                    oException.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", oException.StackTrace);
            }
        }

        /// <summary>
        /// Warns about relators that resolve automatically but have no notification rows.
        /// </summary>
        static void TestNoAutoResolutionNotification(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Relators with Auto Resolution without Notification");

            try
            {
                using (var cxt = PelvatraOmega_COPIA.GetDbContext())
                {
                    // Both conditions are applied in the query. A Count of zero is the only way to
                    // satisfy "<= 0".
                    var v_relators = cxt.omegarelators.Where(m => (m.testmode == false || GlobalVariables.g_include_test_relator)
                        && m.auto_resolution
                        && m.omegarelatornotifications.Count <= 0).ToList();

                    bool bAllGood = true;

                    foreach (var relator in v_relators)
                    {
                        log.ErrorFormat("(Warning) {0} - Auto Resolution without Notification", relator.name);

                        // Each matching relator gets one Warning entity. This check never adds an
                        // Error.
                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                        {
                            TestCase = TestCount,
                            TestGroup = GlobalVariables.g_integrity_testgroup,
                            Severity = "Warning",
                            Location = "Relator",
                            ObjectName = relator.name,
                            Keywords = "Relator,Auto Resolution,Notification",
                            Description = string.Format("Auto Resolution without Notification")
                        });

                        // Any match suppresses the summary info line below.
                        bAllGood = false;
                    }

                    if (bAllGood)
                    {
                        log.InfoFormat("Found No Relators with Auto Resolution without Notification");
                    }
                }
                

            }//try
            catch (Exception oException)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}",
                    MethodBase.GetCurrentMethod().Name,
                    oException.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", oException.StackTrace);
            }

        }

        /// <summary>
        /// Cross-checks each relator's rules against not_run_rules_on_inaccessible_node. A relator
        /// with no rule prefixed SLA_ or NDE_ that leaves the option off gets a Warning. A relator
        /// with such a rule that sets the option gets an Error. Any other combination is accepted
        /// silently.
        /// </summary>
        static void TestInaccessibleNode(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Relator Test Inaccessible Node");

            try
            {
                // These lists hold the names behind Warning findings and Error findings
                // respectively. They are used only to build the summary log after the context is
                // disposed.
                List<string> listGood = new List<string>();
                List<string> listBad = new List<string>();

                using (var cxt = PelvatraOmega_COPIA.GetDbContext())
                {
                    var relators = cxt.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList();

                    foreach (var relator in relators)
                    {
                        // Relators with any prerequisite rule are skipped entirely. They appear in
                        // neither list and get no entity.
                        if (relator.omegarelatorrules != null && relator.omegarelatorrules.Any(m => m.prerequisite))
                        {
                            continue;
                        }

                        // The prefix test is case-sensitive, so "sla_x" does not count. A null
                        // rule collection is treated as having no such rules.
                        if (relator.omegarelatorrules == null || !relator.omegarelatorrules.Any(m => m.rule.StartsWith("SLA_") || m.rule.StartsWith("NDE_")))
                        {
                            // Only a relator that leaves the option off is reported here. Setting
                            // the option already matches what the warning suggests.
                            if (!relator.not_run_rules_on_inaccessible_node)
                            {
                                listGood.Add(relator.name);
                                GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                {
                                    TestCase = TestCount,
                                    TestGroup = GlobalVariables.g_integrity_testgroup,
                                    Severity = "Warning",
                                    Location = "Relator",
                                    ObjectName = relator.name,
                                    Keywords = "Relator,Inaccessible Node",
                                    Description = string.Format("Relator does not test System Down Rule or SLA Rule. Consider set option 'Do Not Apply Rules in Relator To An Inaccessible Node'")
                                });
                            }
                        }
                        else
                        {                            
                            // A relator with SLA_ or NDE_ rules is reported only when the option
                            // is set. Leaving it off is the expected state.
                            if (relator.not_run_rules_on_inaccessible_node)
                            {
                                listBad.Add(relator.name);

                                GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                {
                                    TestCase = TestCount,
                                    TestGroup = GlobalVariables.g_integrity_testgroup,
                                    Severity = "Error",
                                    Location = "Relator",
                                    ObjectName = relator.name,
                                    Keywords = "Relator,Inaccessible Node",
                                    Description = string.Format("Relator tests System Down Rule or SLA Rule. Do NOT set Option 'Do Not Apply Rules in Relator To An Inaccessible Node'")
                                });
                            }
                        }

                        

                    }
                }

                // With no findings, the single all-clear line is logged and the method returns
                // early.
                if (listGood.Count <= 0 && listBad.Count <= 0)
                {
                    log.InfoFormat("All Relators properly set option 'Do Not Apply Rules in Relator To An Inaccessible Node'");
                    return;
                }

                if (listGood.Count > 0)
                {
                    // One name produces a single-line message. Several names produce one message
                    // with a numbered list, for example "1. R1" and "2. R2" on separate lines.
                    if (listGood.Count == 1)
                    {
                        log.WarnFormat("(Warning) {0} - Relator does not test System Down Rule or SLA Rule. Consider set option 'Do Not Apply Rules in Relator To An Inaccessible Node'", listGood.First());
                    }
                    else
                    {
                        string msg = "(Warning) Following Relators do not test System Down Rule or SLA Rule. Consider set option 'Do Not Apply Rules in Relator To An Inaccessible Node'";

                        for (int i = 0; i < listGood.Count; i++)
                        {
                            // Each entry is numbered from 1 and starts on a new line using the
                            // platform newline.
                            msg = msg + System.Environment.NewLine + string.Format("{0}. {1}", i + 1, listGood[i]);
                        }

                        log.Warn(msg);
                    }
                }

                if (listBad.Count > 0)
                {
                    // Error findings follow the same single-line versus numbered-list format as
                    // the warnings above.
                    if (listBad.Count == 1)
                    {
                        log.ErrorFormat("(Error) {0} - Relator tests System Down Rule or SLA Rule. Do NOT set Option 'Do Not Apply Rules in Relator To An Inaccessible Node'", listBad.First());
                    }
                    else
                    {
                        string msg = "(Error) Following Relators test System Down Rule or SLA Rule. Do NOT set Option 'Do Not Apply Rules in Relator To An Inaccessible Node'";

                        for (int i = 0; i < listBad.Count; i++)
                        {
                            msg = msg + System.Environment.NewLine + string.Format("{0}. {1}", i + 1, listBad[i]);
                        }

                        // The error summary is logged after the warning summary, so both can
                        // appear in one run.
                        log.Error(msg);
                    }
                }

            }//try
            catch (Exception oException)
            {
                // The exception is logged as fatal and swallowed. If it happens inside the
                // context, no summary is logged, although entities added before the failure
                // remain.
                log.FatalFormat("Unhandled Exception in {0}: {1}",
                    MethodBase.GetCurrentMethod().Name,
                    oException.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", oException.StackTrace);
            }

        }


    }
}
