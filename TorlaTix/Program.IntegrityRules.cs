/*
 * Runs integrity checks over the relators in the Omega database and the rules they use. Each check
 * names itself through LogTestCase, loads the vendor list, and walks every relator (test-mode
 * relators only when g_include_test_relator is set) together with its rules. A rule's
 * assembly_prefix decides which table holds it: an empty prefix means the baseline table, and
 * otherwise the vendor whose abbrev equals the prefix supplies the table and display name.
 * Findings go to the log and are appended as IntegrityEntity records to the shared
 * GlobalVariables.g_integrity_entities list, tagged with the current TestCount and test group. Any
 * exception is logged as fatal and swallowed, so later checks still run.
 */
using System;
using System.Data;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Web;
using System.Diagnostics;
using PelvatraCommon;
using CsvHelper;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using PelvatraOmega_DAL;
using PelvatraOmega_DATA;
using PelvatraOmega_DATA.Models;
using log4net;
using System.Data.Entity;
using PelvatraGSO_DATA;
using PelvatraGSO_DAL;
using AAM_DAL;
using AAM_DATA;
using PelvatraPrerequisiteTest;
using PelvatraOmegaRTInfo;
using System.Data.Entity.Core.Metadata.Edm;
using System.Runtime.CompilerServices;
using PelreVel;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// Warns about rules whose CONSOLE_COMMENT is empty, checking each distinct rule once even
        /// when several relators use it, and then writes one summary log entry.
        /// </summary>
        private static void TestRuleConsoleComment(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Empty Console Comment of Used Rules");
            try
            {
                // Keyed by the bare rule name and valued with the vendor display name. Two vendors
                // with the same rule name share one key, and the later vendor overwrites the
                // earlier one.
                Dictionary<string, string> emptyCC = new Dictionary<string, string>();
                List<VendorInfo> vendors = VendorInfo.GetVendors();

                using (PelvatraOmega_DataContext p = PelvatraOmega_COPIA.GetDbContext())
                {
                    List<string> processed = new List<string>();
                    // Relators in test mode are skipped unless the global include flag is true.
                    // ToList materialises the query before the nested lazy rule collections are
                    // read.
                    foreach (OmegaRelatorTable n in p.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator == true).ToList())
                    {
                        foreach (OmegaRelatorRuleTable r in n.omegarelatorrules.ToList())
                        {
                            string r_uniq, r_rule, r_vendor;
                            if(String.IsNullOrEmpty(r.assembly_prefix))
                            {
                                r_uniq = r.rule;
                                // The processed list stops the same rule from being checked and
                                // reported again for another relator. It holds the bare name for
                                // baseline rules and "prefix.rule" for vendor rules.
                                if (processed.IndexOf(r_uniq) >= 0)
                                    continue;
                                r_rule = "VALNEVO_OMEGA_BASELINE_RULE";
                                r_vendor = "Pelvatra Omega Baseline";
                            }
                            else
                            {
                                r_uniq = String.Format("{0}.{1}", r.assembly_prefix, r.rule);
                                if (processed.IndexOf(r_uniq) >= 0)
                                    continue;
                                // A prefix with no matching vendor is skipped without a report and
                                // is not added to processed. TestInvalidRule reports those rules.
                                VendorInfoBase v = vendors.Where(m => m.abbrev == r.assembly_prefix).FirstOrDefault();
                                if (v == null)
                                    continue;
                                r_rule = v.rule;
                                r_vendor = v.name;
                            }
                            // Marked as processed before the query runs. If a later step throws,
                            // the rule is still not revisited.
                            processed.Add(r_uniq);

                            // The table name can't be a SQL parameter, so it is formatted into the
                            // text. The rule name is bound as the positional parameter @p0.
                            string sql = String.Format("SELECT CONSOLE_COMMENT FROM {0} WHERE NAME = @p0", r_rule);
                            // A missing row gives null from FirstOrDefault, and the
                            // null-conditional Trim keeps it null. A whitespace-only comment trims
                            // to "". Both cases count as empty below.
                            string ccomment = p.Database.SqlQuery<string>(sql, r.rule).FirstOrDefault()?.Trim();
                            if (String.IsNullOrEmpty(ccomment))
                            {
                                emptyCC[r.rule] = r_vendor;
                                // The entity names the relator that was being walked when the rule
                                // was first met. Other relators that use the same rule are not
                                // listed.
                                GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                {
                                    TestCase = TestCount,
                                    TestGroup = GlobalVariables.g_integrity_testgroup,
                                    Severity = "Warning",
                                    Location = r_vendor,
                                    ObjectName = r.rule,
                                    Keywords = "Console Comment",
                                    Description = String.Format("Empty Console Comment in Rule (Used by Relator '{0}')", n.name)
                                });
                            }
                        }
                    }

                    // The log output changes with the count: an info line when there are none, one
                    // warning when there is one, and one numbered multi-line warning otherwise.
                    if (emptyCC.Count == 0)
                    {
                        log.Info("All Rules used in Relator have valid Console Comment");
                    }
                    else if (emptyCC.Count == 1)
                    {
                        // With exactly one entry, First() is the only key.
                        string k = emptyCC.First().Key;
                        string v = emptyCC[k];
                        log.WarnFormat("(Warning) {0} ({1}) - Empty Console Comment", k, v);
                    }
                    else
                    {
                        List<string> l = emptyCC.Keys.ToList();
                        // Sorting the keys keeps the numbered list stable, because dictionary
                        // enumeration order is not defined.
                        l.Sort();
                        string extrainfo = "Following Rules used in Relators have Empty Console Comment:" + Environment.NewLine;
                        for (int i = 0; i < l.Count; i++)
                        {
                            string k = l[i];
                            string v = emptyCC[k];
                            // For example, i = 0 with key "ABC_X" and vendor "Foo" appends "1.
                            // ABC_X (Foo)" on a new line.
                            extrainfo = extrainfo + Environment.NewLine + String.Format("{0}. {1} ({2})", i+1, k, v);
                        }
                        log.Warn(extrainfo);
                    }
                }

            }
            catch (Exception exc)
            {
                // The exception is logged and not rethrown. Entities added before the failure stay
                // in the shared list.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }
        }

        /// <summary>
        /// Reports each use of a rule that can't be found in its table, once for each relator that
        /// uses it. This check does no deduplication.
        /// </summary>
        private static void TestInvalidRule(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Invalid Rules in Relator");
            try
            {
                List<VendorInfo> vendors = VendorInfo.GetVendors();

                using (PelvatraOmega_DataContext p = PelvatraOmega_COPIA.GetDbContext())
                {
                    bool nop = true;
                    foreach (OmegaRelatorTable n in p.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator == true).ToList())
                    {
                        foreach (OmegaRelatorRuleTable r in n.omegarelatorrules.ToList())
                        {
                            string r_rule, r_vendor;
                            if (String.IsNullOrEmpty(r.assembly_prefix))
                            {
                                r_rule = "VALNEVO_OMEGA_BASELINE_RULE";
                                r_vendor = "Pelvatra Omega Baseline";
                            }
                            else
                            {
                                VendorInfoBase v = vendors.Where(m => m.abbrev == r.assembly_prefix).FirstOrDefault();
                                // An unknown prefix leaves r_rule null, so no query runs and the
                                // rule is reported as invalid with the vendor "UNKNOWN".
                                r_rule = v?.rule;
                                r_vendor = v?.name ?? "UNKNOWN";
                            }

                            bool exists = false;
                            if (r_rule != null)
                            {
                                string sql = String.Format("SELECT COUNT(*) FROM {0} WHERE NAME = @p0", r_rule);
                                // COUNT(*) always returns one row, so First() is safe here. Any
                                // count above zero means the rule is defined.
                                exists = p.Database.SqlQuery<int>(sql, r.rule).First() > 0;
                            }

                            if (!exists)
                            {
                                log.ErrorFormat("(Error) {0} - Used Rule '{1}' ({2}) is INVALID", n.name, r.rule, r_vendor);
                                GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                {
                                    TestCase = TestCount,
                                    TestGroup = GlobalVariables.g_integrity_testgroup,
                                    Severity = "Error",
                                    Location = "Relator",
                                    ObjectName = n.name,
                                    Keywords = "Relator,Invalid Rule",
                                    Description = String.Format("Rule {0} ({1}) is INVALID", r.rule, r_vendor)
                                });
                                // Clearing nop stops the "all defined" info line from being logged
                                // at the end.
                                nop = false;
                            }
                        }
                    }

                    if (nop == true)
                    {
                        log.Info("All Rules used in Relator are defined");
                    }
                }
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }
        }

        /// <summary>
        /// Warns when a rule's name prefix (the text before the first underscore) differs from the
        /// most common prefix among the rules that share its DISCRIMINATOR in the same table.
        /// </summary>
        private static void TestRuleWithBadPrefix(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Rules in Relator Has Improper Name Prefix");
            try
            {
                List<VendorInfo> vendors = VendorInfo.GetVendors();

                using (PelvatraOmega_DataContext p = PelvatraOmega_COPIA.GetDbContext())
                {
                    bool nop = true;
                    foreach (OmegaRelatorTable n in p.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator == true).ToList())
                    {
                        foreach (OmegaRelatorRuleTable r in n.omegarelatorrules.ToList())
                        {
                            string r_rule, r_vendor;
                            if (String.IsNullOrEmpty(r.assembly_prefix))
                            {
                                r_rule = "VALNEVO_OMEGA_BASELINE_RULE";
                                r_vendor = "Pelvatra Omega Baseline";
                            }
                            else
                            {
                                VendorInfoBase v = vendors.Where(m => m.abbrev == r.assembly_prefix).FirstOrDefault();
                                r_rule = v?.rule;
                                r_vendor = v?.name ?? "UNKNOWN";
                            }

                            // Rules with an unknown vendor are skipped here because
                            // TestInvalidRule already reports them.
                            if (r_rule != null)
                            {
                                string sql = String.Format("SELECT NAME, DISCRIMINATOR FROM {0} WHERE NAME = @p0", r_rule);
                                RuleNameWithDiscriminator rule = p.Database.SqlQuery<RuleNameWithDiscriminator>(sql, r.rule).FirstOrDefault();
                                // A rule with no row in the table is also skipped, for the same
                                // reason.
                                if (rule != null) 
                                {
                                    string disc = rule.DISCRIMINATOR;
                                    string alls = String.Format("SELECT NAME FROM {0} WHERE DISCRIMINATOR = @p0", r_rule);
                                    // Only the part before the first '_' is kept. A name with no
                                    // underscore keeps the whole name as its prefix. The rule's
                                    // own row shares its discriminator, so it is counted too.
                                    List<string> names = p.Database.SqlQuery<string>(alls, disc).ToList().Select(m => m.Split('_').First()).ToList();
                                    Dictionary<string, int> dist = new Dictionary<string, int>();
                                    foreach (string ab in names)
                                    {
                                        int cnt;
                                        // A key that is not yet in dist raises
                                        // KeyNotFoundException, which starts the count at 0. Keys
                                        // are upper-cased, so "abc" and "ABC" are counted
                                        // together.
                                        try
                                        {
                                            cnt = dist[ab.ToUpper()];
                                        }
                                        catch
                                        {
                                            cnt = 0;
                                        }
                                        dist[ab.ToUpper()] = ++cnt;
                                    }
                                    // Example: the names ABC_X, ABC_Y and xyz_Z give dist {ABC: 2,
                                    // XYZ: 1}, so maxCount is 2 and the expected prefix is "ABC_".
                                    int maxCount = dist.Values.Max();
                                    // On a tie, whichever tied key the dictionary enumerates first
                                    // is used.
                                    KeyValuePair<string, int> mostFrequent = dist.Where(m => m.Value == maxCount).First();
                                    string correct = mostFrequent.Key + "_";
                                    // StartsWith is case-sensitive here, while the counts were
                                    // upper-cased. A rule named "abc_X" therefore fails against
                                    // "ABC_" even when its prefix is the majority one.
                                    if (rule.NAME.StartsWith(correct) == false)
                                    {
                                        log.WarnFormat("(Warning) {0} - Used Rule '{1}' ({2}) has ABNORMAL name prefix (Normal: {3})", n.name, r.rule, r_vendor, correct);
                                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                        {
                                            TestCase = TestCount,
                                            TestGroup = GlobalVariables.g_integrity_testgroup,
                                            Severity = "Warning",
                                            Location = "Relator",
                                            ObjectName = n.name,
                                            Keywords = "Relator,Invalid Rule",
                                            Description = String.Format("Rule {0} ({1}) has ABNORMAL name prefix (Normal: {2})", r.rule, r_vendor, correct)
                                        });
                                        nop = false;
                                    }
                                }
                            }
                        }
                    }

                    if (nop == true)
                    {
                        log.Info("All Rules used in Relator has proper name");
                    }
                }
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }
        }

        /// <summary>
        /// For each relator, gathers the monitored nodes and the vendor tool sets its rules need.
        /// It then uses the Atlas database to find nodes that lack a licence for any needed tool
        /// set. When no vendor rules are used, it instead finds nodes with no licence at all.
        /// </summary>
        private static void TestNotLicensed(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Not Licensed Nodes in Relator");
            try
            {
                List<VendorInfo> vendors = VendorInfo.GetVendors();

                using (PelvatraOmega_DataContext o = PelvatraOmega_COPIA.GetDbContext())
                {

                    foreach (OmegaRelatorTable n in o.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator == true).ToList())
                    {
                        List<string> nodes = new List<string>() ;
                        foreach (OmegaRelatorMGroupTable p in n.omegarelatormgroups.ToList())
                        {
                            // Gets the nodes of the monitoring group. Nodes listed in
                            // exclude_nodes, a comma-separated list, are then removed, comparing
                            // both sides in upper case.
                            List<string> m = PelvatraAtlasExtensions.GetNodesOfMonitoringGroup(p.mgroup);
                            if (!String.IsNullOrEmpty(p.exclude_nodes))
                            {
                                List<string> exclude_nodes = Array.ConvertAll(p.exclude_nodes.Split(','), q => q.Trim().ToUpper()).ToList();
                                m.RemoveAll(q => exclude_nodes.Contains(q.ToUpper()));
                            }
                            nodes.AddRange(m);
                        }
                        // Removes nodes that appear in more than one group. Distinct compares
                        // case-sensitively.
                        nodes = nodes.Distinct().ToList();

                        List<string> toolsets = new List<string>();
                        bool omega = false;
                        foreach (OmegaRelatorRuleTable r in n.omegarelatorrules.ToList())
                        {
                            string r_vendor;
                            if (String.IsNullOrEmpty(r.assembly_prefix))
                            {
                                r_vendor = "Pelvatra Omega Baseline";
                            }
                            else
                            {
                                // For a non-empty prefix, the vendor must exist in the vendor
                                // list.
                                r_vendor = vendors.Where(m => m.abbrev == r.assembly_prefix).FirstOrDefault().name;
                            }
                            // && binds tighter than ||. A rule counts as Omega when it is a
                            // baseline rule starting "SLA_", or when its name starts "NDE_" from
                            // any vendor. Omega rules add no tool set.
                            if (String.Compare(r_vendor, "Pelvatra Omega Baseline", true) == 0 && r.rule.StartsWith("SLA_") || r.rule.StartsWith("NDE_"))
                            {
                                omega = true;
                                continue;
                            }
                            toolsets.Add(r_vendor);
                        }
                        toolsets = toolsets.Distinct().ToList();

                        // A new Atlas context is opened and disposed for each relator. The
                        // continue further down also disposes it.
                        using (PelvatraAtlas_DATA.PelvatraAtlas_DataContext atlas = PelvatraAtlas_DAL.PelvatraAtlas_COPIA.GetDbContext())
                        {
                            // With no tool sets to check, a relator that uses only Omega rules is
                            // checked just for nodes with no licensed product. Relators with no
                            // rules at all are skipped. This branch writes log lines only and adds
                            // no entities.
                            if (toolsets.Count == 0)
                            {
                                if (omega)
                                {
                                    List<string> nodes_unlicensed = atlas.entitys.Include(m => m.entitylicensedproducts).Where(m => nodes.Contains(m.name) && m.entitylicensedproducts.Any() == false).Select(m => m.name).ToList();
                                    if (nodes_unlicensed.Count == 0)
                                    {
                                        log.InfoFormat("{0} - All monitored nodes are licensed", n.name);
                                    }
                                    else
                                    {
                                        foreach (string mn in nodes_unlicensed)
                                        {
                                            log.ErrorFormat("(Error) {0} - Monitored node '{1}' is NOT licensed for any Tool Set", n.name, mn);
                                        }
                                    }
                                }
                                continue;
                            }

                            // The database filter keeps nodes that lack at least one required tool
                            // set. After ToList, the projection runs in memory and carries each
                            // node's licensed vendor names forward.
                            var nodes_notlicensed = atlas.entitys.Include(m => m.entitylicensedproducts).Where(m => nodes.Contains(m.name) && toolsets.Any(t => (m.entitylicensedproducts.Any(x => x.Vendor == t)) == false)).ToList().Select(m => new { name = m.name, vendors = m.entitylicensedproducts.Select(x=>x.Vendor) }).ToList();


                            if (nodes_notlicensed.Count == 0)
                            {
                                log.InfoFormat("{0} - All monitored nodes are licensed", n.name);
                            }
                            else
                            {
                                foreach (var nd in nodes_notlicensed)
                                {
                                    // Works out exactly which tool sets are missing, comparing
                                    // vendor names without regard to case. Example: tool sets {A,
                                    // B} and licences {a} leave only B.
                                    string[] unlicensed = toolsets.Except(nd.vendors, StringComparer.OrdinalIgnoreCase).ToArray();
                                    // A single missing tool set is logged in the quoted form, and
                                    // several are joined with commas.
                                    if (unlicensed.Length == 1)
                                    {
                                        log.ErrorFormat("(Error) {0} - Monitored node '{1}' is NOT licensed for Tool Sets '{2}'", n.name, nd.name, unlicensed.First());
                                    }
                                    else
                                    {
                                        log.ErrorFormat("(Error) {0} - Monitored node '{1}' is NOT licensed for Tool Sets: {2}", n.name, nd.name, String.Join(",", unlicensed));
                                    }
                                    // Adds one entity per missing tool set, so a node lacking two
                                    // tool sets produces two records.
                                    foreach (string uls in unlicensed)
                                    {
                                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                        {
                                            TestCase = TestCount,
                                            TestGroup = GlobalVariables.g_integrity_testgroup,
                                            Severity = "Error",
                                            Location = "CMDB-X",
                                            ObjectName = nd.name,
                                            Keywords = String.Format("Monitored Node,Unlicensed,{0}", uls),
                                            Description = String.Format("Node monitored by Relator '{0}' is not licensed for Tool Set '{1}'", n.name, uls)
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Like the other checks, the exception is logged and swallowed. Relators processed
                // before the failure keep their logged results and entities.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }
        }

    }
}
