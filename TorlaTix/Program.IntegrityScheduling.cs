/*
 * Runs integrity checks on relator settings and job state stored in the Omega database, one
 * numbered test case per method. Each method first calls LogTestCase with the shared TestCount by
 * reference. It then opens its own data context, reads relators (test-mode ones only when
 * g_include_test_relator is set) or job watermark rows, and reports what it finds through log4net.
 * TestExecutorPool, TestDynamicScheduling and TestPSModule also append IntegrityEntity records to
 * the shared GlobalVariables.g_integrity_entities list. Each method catches its own exceptions and
 * logs them as fatal, so the caller can move on to the next check.
 */
using System.Collections.Generic;
using System.Linq;
using log4net;
using log4net.Config;
using System.Diagnostics;
using System;
using System.Reflection;
using System.Security.Principal;
using PelvatraAtlas_DAL;
using PelvatraOmega_DAL;
using PelvatraWin32APIHelper;
using AOF_DAL;
using PelvatraRTCore;
using PelvatraGSO_DAL;
using PelreVel;
using System.Threading.Tasks;
using PelvatraSIEM_DAL;
using CAL_DAL;
using AAM_DAL;
using PelvatraOmegaCommon;
using PelvatraPrerequisiteTest;
using PelvatraOmegaRTInfo;
using PelvatraCommon;
using PelvatraUrgentMessage;
using PelvatraDbAudit;
using PelvatraAtlasCommon;
using PelvatraOmega_DATA.Models;
using PelvatraOmega_DATA;
using nsoftware.IPWorksZip;
using System.Net.Http;
using AAMCommon;
using PelvatraGSOHelper;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// Flags every relator whose pool_id is 0, which the messages describe as using 'Spawn New
        /// Task Executor Process'. It adds one Warning entity per such relator, then writes a
        /// single summary log entry.
        /// </summary>
        private static void TestExecutorPool(ref int TestCount)
        {
            // TestCount is passed by ref, and the entities below read it after this call, so they
            // carry whatever number LogTestCase leaves in it.
            LogTestCase(ref TestCount, "Relator Executor Process Pool");

            try
            {
                List<string> RelatorsUsingFixedSchedule = new List<string>();
                using (PelvatraOmega_DataContext dc = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext())
                {
                    // ToList runs the query once before the loop starts. The OR lets test-mode
                    // relators through only when the global include flag is true.
                    foreach (OmegaRelatorTable relator in dc.omegarelators.Where(m => (m.testmode == false || GlobalVariables.g_include_test_relator) && m.pool_id == 0).ToList())
                    {
                        // The names are collected separately from the entities so the summary log
                        // below can be built once the context is closed.
                        RelatorsUsingFixedSchedule.Add(relator.name);
                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                        {
                            TestCase = TestCount,
                            TestGroup = GlobalVariables.g_integrity_testgroup,
                            Severity = "Warning",
                            Location = "Relator",
                            ObjectName = relator.name,
                            Keywords = "Relator,Executor Process Pool",
                            Description = "Relator is using option 'Spawn New Task Executor Process'. Consider change it to Dynamic"
                        });
                    } // foreach
                } // using

                // There are three log shapes. With no relators the method logs at info level, with
                // one it writes a single warning line, and with more it writes a numbered list;
                // for example, relators A and B give the header followed by "1. A" and "2. B" on
                // new lines.
                if (RelatorsUsingFixedSchedule.Count <= 0)
                    log.Info("All Relators does NOT use option 'Spawn New Task Executor Process'");
                else if (RelatorsUsingFixedSchedule.Count == 1)
                    log.WarnFormat("(Warning) {0} - Relator is using option 'Spawn New Task Executor Process'. Consider change it to Dynamic", RelatorsUsingFixedSchedule.First());
                else
                {
                    string output = "(Warning) Following Relators are using option 'Spawn New Task Executor Process'. Consider change them to Dynamic";
                    for (int i = 0; i < RelatorsUsingFixedSchedule.Count; i++)
                        output += Environment.NewLine + string.Format("{0}. {1}", i + 1, RelatorsUsingFixedSchedule[i]);
                    log.Warn(output);
                }
            } // try
            catch (Exception ex)
            {
                // The exception is logged with the method name and stack trace but not rethrown.
                // Any entities added before the failure stay in the global list.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            } // catch
        } // TestExecutorPool

        /// <summary>
        /// Warns about relators that monitor at least five distinct nodes and have at least one
        /// repeating schedule without dynamic scheduling. Each such relator gets a Warning entity,
        /// and a summary is logged at the end.
        /// </summary>
        private static void TestDynamicScheduling(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Relator Dynamic Scheduling");

            try
            {
                List<string> RelatorsUsingFixedSchedule = new List<string>();
                using (PelvatraOmega_DataContext dc = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext())
                {
                    foreach (OmegaRelatorTable relator in dc.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList())
                    {
                        // Collects the nodes from all of the relator's monitoring groups, with
                        // each group's exclusions removed.
                        List<string> relevantNodes = new List<string>();
                        foreach (OmegaRelatorMGroupTable ormg in relator.omegarelatormgroups.ToList())
                        {
                            List<string> patternNodes = ormg.mgroup.GetNodesOfMonitoringGroup();
                            if (!string.IsNullOrEmpty(ormg.exclude_nodes))
                            {
                                // exclude_nodes is a comma-separated list whose entries are
                                // trimmed and upper-cased, and node names are upper-cased before
                                // comparison, so the match ignores case. For example, " web01,
                                // DB02" removes both "Web01" and "db02".
                                List<string> exclude_nodes = Array.ConvertAll(ormg.exclude_nodes.Split(new char[] { ',' }), p => p.Trim().ToUpper()).ToList();
                                patternNodes.RemoveAll(m => exclude_nodes.Contains(m.ToUpper()));
                            }
                            relevantNodes.AddRange(patternNodes);
                        }
                        // Distinct uses ordinal string equality, so the same node spelled with
                        // different casing in two groups is counted twice.
                        relevantNodes = relevantNodes.Distinct().ToList();

                        // A relator with four distinct nodes is only logged as skipped. It gets no
                        // entity and does not appear in the summary.
                        if (relevantNodes.Count < 5)
                        {
                            log.InfoFormat("{0} - SKIPPED Checking Dynamic Scheduling. Relator monitors {1} nodes (<5)", relator.name, relevantNodes.Count);
                            continue;
                        }

                        // The flag starts true, so a relator with no schedules, or with only
                        // non-repeating ones, is never flagged.
                        bool relatorIsUsingOnlyDynamicScheduling = true;
                        foreach (OmegaRelatorScheduleTable orSchedule in relator.omegarelatorschedules.ToList())
                        {
                            // Only schedules with a positive repeat_every are checked. The first
                            // repeating schedule with dynamic off decides the result, and the
                            // break skips the rest.
                            if ((orSchedule.repeat_every > 0) && (orSchedule.dynamic == false))
                            {
                                relatorIsUsingOnlyDynamicScheduling = false;
                                break;
                            } // if schedule is to repeat_every but dynamic is not enabled
                        } // foreach schedule

                        if (relatorIsUsingOnlyDynamicScheduling == false)
                        {
                            RelatorsUsingFixedSchedule.Add(relator.name);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Warning",
                                Location = "Relator",
                                ObjectName = relator.name,
                                Keywords = "Relator,Schedule",
                                Description = "Relator is using Fixed start time in schedule. Consider change it to Dynamic for better performance"
                            });
                        }
                    } // foreach
                } // using

                // Uses the same none, one or numbered-list log shapes as the executor pool check.
                if (RelatorsUsingFixedSchedule.Count <= 0)
                    log.Info("All Relators use Dynamic Scheduling");
                else if (RelatorsUsingFixedSchedule.Count == 1)
                    log.WarnFormat("(Warning) {0} - Relator is using Fixed start time in schedule. Consider change it to Dynamic for better performance", RelatorsUsingFixedSchedule.First());
                else
                {
                    string output = "(Warning) Following Relators are using Fixed start time in schedule. Consider change them to Dynamic for better performance";
                    for (int i = 0; i < RelatorsUsingFixedSchedule.Count; i++)
                        output += Environment.NewLine + string.Format("{0}. {1}", i + 1, RelatorsUsingFixedSchedule[i]);
                    log.Warn(output);
                }
            } // try
            catch (Exception ex)
            {
                // Logs the failure and returns without rethrowing, like the other checks.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            } // catch
        } // TestDynamicScheduling

        /// <summary>
        /// For each relator, counts how many times each node appears across its monitoring groups
        /// after exclusions, and warns about any node counted more than once. This check only logs;
        /// it adds no integrity entities.
        /// </summary>
        private static void TestMonitoredByDifferentGenerator(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Relator With Same Node In Multiple Monitoring Groups");

            try
            {
                bool testSucceeded = true;
                using (PelvatraOmega_DataContext odc = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext())
                {
                    foreach (OmegaRelatorTable rule in odc.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList())
                    {
                        // The dictionary is rebuilt for each relator, so a node shared by two
                        // different relators is not reported.
                        Dictionary<string, int> nodeNames = new Dictionary<string, int>();
                        foreach (OmegaRelatorMGroupTable ormg in rule.omegarelatormgroups.ToList())
                        {
                            List<string> patternNodes = ormg.mgroup.GetNodesOfMonitoringGroup();
                            if (!string.IsNullOrEmpty(ormg.exclude_nodes))
                            {
                                // Exclusion parsing matches TestDynamicScheduling: the list is
                                // split on commas, trimmed, upper-cased and compared without
                                // regard to case.
                                List<string> exclude_nodes = Array.ConvertAll(ormg.exclude_nodes.Split(new char[] { ',' }), p => p.Trim().ToUpper()).ToList();
                                patternNodes.RemoveAll(m => exclude_nodes.Contains(m.ToUpper()));
                            }
                            foreach (string node in patternNodes)
                            {
                                try
                                {
                                    // On a node's first occurrence the indexer throws
                                    // KeyNotFoundException, and the catch starts its count at 1.
                                    // For example, a node in groups G1 and G2 ends at 2. Keys use
                                    // ordinal comparison, so differently cased spellings are
                                    // counted separately.
                                    nodeNames[node]++;
                                }
                                catch
                                {
                                    nodeNames[node] = 1;
                                }
                            } // foreach
                        } // foreach

                        // Duplicate names are listed in the dictionary's enumeration order.
                        List<string> duplicateNodeNames = new List<string>();
                        foreach (var m in nodeNames)
                        {
                            if (m.Value > 1)
                                duplicateNodeNames.Add(m.Key);
                        }

                        // A warning is logged for each relator that has duplicates, either a
                        // single line or a numbered list.
                        if (duplicateNodeNames.Count > 0)
                        {
                            if (duplicateNodeNames.Count == 1)
                            {
                                testSucceeded = false;
                                log.WarnFormat("(Warning) Node '{0}' is included in multiple Monitoring Groups in Relator: {1}", duplicateNodeNames[0], rule.name);
                            }
                            else
                            {
                                testSucceeded = false;
                                string output = string.Format("(Warning) Following nodes are specified multiple times in different Monitoring Groups of Relator: {0}", rule.name);
                                for (int i = 0; i < duplicateNodeNames.Count; i++)
                                    output += Environment.NewLine + string.Format("{0}. {1}", i + 1, duplicateNodeNames[i]);
                                log.Warn(output);
                            }
                        } // if duplicates
                    } // foreach
                }
                // testSucceeded is cleared only when duplicates are found, so this info line
                // appears only if no relator had any.
                if (testSucceeded)
                    log.Info("All Relators have no duplicate nodes in different Monitoring Groups");
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        } // TestMonitoredByDifferentGenerator

        /// <summary>
        /// Lists job watermark rows whose taskstatus is 4, 6 or 3, logged as SKIPPED, CANCELLED and
        /// ERROR respectively. It covers all rows with no test-mode filter and only logs, adding no
        /// integrity entities.
        /// </summary>
        private static void TestSkippedAndCancelledTasks(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Skipped and Cancelled Tasks");

            try
            {
                bool testSucceeded = true;
                using (PelvatraOmega_DataContext odc = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext())
                {
                    // Only the relator and machine columns are projected, since those are all the
                    // log messages use.
                    var skipped = odc.omegajobwatermarks.Where(m => m.taskstatus == 4).Select(m => new { relator = m.relator, machine = m.machine }).ToList();
                    if (skipped.Count > 0)
                    {
                        if (skipped.Count == 1)
                        {
                            testSucceeded = false;
                            log.WarnFormat("(Warning) SKIPPED Task (Relator: {0}, Machine: {1})", skipped.First().relator, skipped.First().machine);
                        }
                        else
                        {
                            testSucceeded = false;
                            string output = "(Warning) Following Tasks are SKIPPED:";
                            for (int i = 0; i < skipped.Count; i++)
                                output += Environment.NewLine + string.Format("{0}. Relator: {1} - Machine: {2}", i + 1, skipped[i].relator, skipped[i].machine);
                            log.Warn(output);
                        }
                    }
                    // Same one-or-many logging as the skipped block. Each status group is reported
                    // on its own, so one task list can produce up to three warnings.
                    var cancelled = odc.omegajobwatermarks.Where(m => m.taskstatus == 6).Select(m => new { relator = m.relator, machine = m.machine }).ToList();
                    if (cancelled.Count > 0)
                    {
                        if (cancelled.Count == 1)
                        {
                            testSucceeded = false;
                            log.WarnFormat("(Warning) CANCELLED Task (Relator: {0}, Machine: {1})", cancelled.First().relator, cancelled.First().machine);
                        }
                        else
                        {
                            testSucceeded = false;
                            string output = "(Warning) Following Tasks are CANCELLED:";
                            for (int i = 0; i < cancelled.Count; i++)
                                output += Environment.NewLine + string.Format("{0}. Relator: {1} - Machine: {2}", i + 1, cancelled[i].relator, cancelled[i].machine);
                            log.Warn(output);
                        }
                    }
                    // ERROR rows follow the same pattern, and any match also clears testSucceeded.
                    var error = odc.omegajobwatermarks.Where(m => m.taskstatus == 3).Select(m => new { relator = m.relator, machine = m.machine }).ToList();
                    if (error.Count > 0)
                    {
                        if (error.Count == 1)
                        {
                            testSucceeded = false;
                            log.WarnFormat("(Warning) ERROR Task (Relator: {0}, Machine: {1})", error.First().relator, error.First().machine);
                        }
                        else
                        {
                            testSucceeded = false;
                            string output = "(Warning) Following Tasks are in ERROR state:";
                            for (int i = 0; i < error.Count; i++)
                                output += Environment.NewLine + string.Format("{0}. Relator: {1} - Machine: {2}", i + 1, error[i].relator, error[i].machine);
                            log.Warn(output);
                        }
                    }
                } // using
                // This info line is logged only when all three queries returned no rows.
                if (testSucceeded)
                    log.Info("Found no SKIPPED, CANCELLED or ERROR Tasks");
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        } // TestSkippedAndCancelledTasks

        /// <summary>
        /// For each distinct assembly_prefix used by relator rules, looks up the PowerShell modules
        /// the matching vendor requires and checks whether they are installed on this machine.
        /// Missing modules are logged as errors and added as Error entities.
        /// </summary>
        private static void TestPSModule(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Required PowerShell Modules");

            try
            {
                // The vendor list is read once and reused for every prefix lookup below.
                List<VendorInfo> list = VendorInfo.GetVendors();

                using (PelvatraOmega_DataContext odc = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext())
                {
                    // prefixes persists across all relators, so each prefix is tested only once.
                    // The relator named in error messages is the first one whose rule introduced
                    // that prefix.
                    List<string> prefixes = new List<string>();
                    foreach (OmegaRelatorTable relator in odc.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList())
                    {
                        foreach (OmegaRelatorRuleTable rule in relator.omegarelatorrules.ToList())
                        {
                            // A rule with a null or empty prefix is recorded as string.Empty and
                            // skipped, so no module test runs for it.
                            if (string.IsNullOrEmpty(rule.assembly_prefix))
                            {
                                if (prefixes.IndexOf(string.Empty) < 0)
                                    prefixes.Add(string.Empty);
                                continue;
                            } // if

                            // IndexOf uses case-sensitive string equality, so prefixes that differ
                            // only in case are each tested.
                            if (prefixes.IndexOf(rule.assembly_prefix) < 0)
                            {
                                prefixes.Add(rule.assembly_prefix);

                                List<PSModule> psModules;
                                // The vendor whose abbrev equals this prefix supplies the
                                // prerequisite XML, and GetTestPSModules lists the PowerShell
                                // modules that XML requires for that vendor. An unknown prefix has
                                // no XML and so no modules.
                                PelvatraPrerequisiteTest.Test.GetTestPSModules(VendorInfo.GetPrequisiteXml(list.Where(m => m.abbrev == rule.assembly_prefix).FirstOrDefault()?.name), out psModules);
                                foreach (PSModule aModule in psModules)
                                {
                                    bool cannotTest;
                                    string testOutput;
                                    // includeVersionTest is false, so only whether the module is
                                    // present is checked, not its version. cannotTest is checked
                                    // before isInstalled, so an undeterminable result is only a
                                    // warning and never becomes an entity.
                                    bool isInstalled = aModule.Test(includeVersionTest: false, testOutput: out testOutput, cannotTest: out cannotTest);
                                    if (cannotTest)
                                        log.WarnFormat("(Warning) *** Could not determine whether PS Module '{0}' is installed", aModule.ModuleName);
                                    else if (!isInstalled)
                                    {
                                        // The entity's Location is "Secondary Generator" when the
                                        // engine type is Secondary and "Primary Generator"
                                        // otherwise, and its ObjectName is this machine's name.
                                        log.ErrorFormat("(Error) {0} - {1} (Used by Relator '{2}')", Environment.MachineName, testOutput, relator.name);
                                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                                        {
                                            TestCase = TestCount,
                                            TestGroup = GlobalVariables.g_integrity_testgroup,
                                            Severity = "Error",
                                            Location = GlobalVariables.g_eEngineType == EngineType.Secondary ? "Secondary Generator" : "Primary Generator",
                                            ObjectName = Environment.MachineName,
                                            Keywords = "PowerShell Module," + aModule.ModuleName,
                                            Description = testOutput
                                        });
                                    }
                                    else
                                        log.InfoFormat("{0} - {1} (Used by Relator)", Environment.MachineName, testOutput);
                                }
                            } // if 
                        } // foreach
                    } //foreach
                }
            } // try
            catch (Exception ex)
            {
                // An exception here abandons every remaining relator and prefix. Entities already
                // added for missing modules stay in the global list.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            } // catch
        } // TestPSModule
    } // Program
} // namespace
