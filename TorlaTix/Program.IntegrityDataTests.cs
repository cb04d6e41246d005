/*
 * Runs configuration integrity checks against several product databases and records what it finds.
 * Each Test method first calls LogTestCase, which advances the caller's shared counter and sets
 * GlobalVariables.g_integrity_testgroup. It then logs each finding and appends an IntegrityEntity
 * to GlobalVariables.g_integrity_entities, stamped with that counter and group. The checks cover
 * credential references, Windows compliance rule filters, retention settings for archive
 * repositories and data stores, and the pending event count. The config readers turn missing or
 * unusable values into caller defaults. Every Test method catches all exceptions and logs them as
 * fatal, so a failing check returns normally.
 */
using PelvatraAtlasCommon;
using PelvatraCommon;
using PelvatraDbAudit;
using PelvatraEngineCache;
using PelvatraOmegaRTInfo;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;

namespace TorlaTix
{
    internal partial class Program
    {
        /// <summary>
        /// Flags references to credential names that do not exist in omegacredentials. Network
        /// groups are checked first, then licensed nodes, and each section ends with its own
        /// summary line.
        /// </summary>
        private static void TestInvalidCredential(ref int TestCount)
        {
            // Must run first: it increments TestCount, and every record below copies the new
            // number and the test group it sets.
            LogTestCase(ref TestCount, "Use Undefined Credentials in Licensed CMDB-X Nodes");
            try
            {
                using (var dbcontext = PelvatraAtlas_DAL.PelvatraAtlas_COPIA.GetDbContext())
                {
                    // All defined names are loaded once and searched in memory. Every check below
                    // compares with ignoreCase true, so "Admin" matches a credential named
                    // "admin".
                    List<string> ldefinedCred = dbcontext.omegacredentials.Select(m => m.name).ToList();
                    bool bAllDefined = true;

                    // Each group has five independent credential slots, so one group can produce
                    // up to five records. A null or empty slot means the slot is unused and is
                    // skipped.
                    foreach (var group in dbcontext.networkgroups)
                    {
                        if (!string.IsNullOrEmpty(group.azure) && !ldefinedCred.Any(m => String.Compare(m, group.azure, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - Network Group uses UNDEFINED Azure Credential: {1}", group.name, group.azure);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "Network Group",
                                ObjectName = group.name,
                                Keywords = "CMDB-X,Network Group,Azure Credential",
                                Description = string.Format("Network Group use UNDEFINED Azure Credential: {0}", group.azure)
                            });
                            bAllDefined = false;
                        }
                        
                        if (!string.IsNullOrEmpty(group.xenserver) && !ldefinedCred.Any(m => String.Compare(m, group.xenserver, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - Network Group uses UNDEFINED Xen Server Credential: {1}", group.name, group.xenserver);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "Network Group",
                                ObjectName = group.name,
                                Keywords = "CMDB-X,Network Group,Xen Server Credential",
                                Description = string.Format("Network Group use UNDEFINED Xen Server Credential: {0}", group.xenserver)
                            });
                            bAllDefined = false;
                        }

                        if (!string.IsNullOrEmpty(group.hyperv) && !ldefinedCred.Any(m => String.Compare(m, group.hyperv, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - Network Group uses UNDEFINED Hyper-V Credential: {1}", group.name, group.hyperv);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "Network Group",
                                ObjectName = group.name,
                                Keywords = "CMDB-X,Network Group,Hyper-V Credential",
                                Description = string.Format("Network Group use UNDEFINED Hyper-V Credential: {0}", group.hyperv)
                            });
                            bAllDefined = false;
                        }

                        if (!string.IsNullOrEmpty(group.vmware) && !ldefinedCred.Any(m => String.Compare(m, group.vmware, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - Network Group uses UNDEFINED VMware Credential: {1}", group.name, group.vmware);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "Network Group",
                                ObjectName = group.name,
                                Keywords = "CMDB-X,Network Group,VMware Credential",
                                Description = string.Format("Network Group use UNDEFINED VMware Credential: {0}", group.vmware)
                            });
                            bAllDefined = false;
                        }

                        if (!string.IsNullOrEmpty(group.snmp) && !ldefinedCred.Any(m => String.Compare(m, group.snmp, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - Network Group uses UNDEFINED SNMP Credential: {1}", group.name, group.snmp);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "Network Group",
                                ObjectName = group.name,
                                Keywords = "CMDB-X,Network Group,SNMP Credential",
                                Description = string.Format("Network Group use UNDEFINED SNMP Credential: {0}", group.snmp)
                            });
                            bAllDefined = false;
                        }
                    }

                    // The success line is logged only if none of the five checks failed for any
                    // group.
                    if (bAllDefined)
                        log.InfoFormat("All Network Groups uses DEFINED Credentials");

                    // Reset so the node section's summary is not suppressed by a failure in the
                    // group section.
                    bAllDefined = true;

                    // Only nodes with at least one entitylicensedproducts row are checked. ToList
                    // runs the query before the loop starts.
                    foreach (var entity in dbcontext.entitys.Where(m=> m.entitylicensedproducts.Any()).ToList())
                    {
                        if (!string.IsNullOrEmpty(entity.Auth) && !ldefinedCred.Any(m => String.Compare(m, entity.Auth, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - CMDB-X Node uses UNDEFINED User/Password Credential: {1}", entity.name, entity.Auth);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "CMDB-X",
                                ObjectName = entity.name,
                                Keywords = "CMDB-X,User/Password Credential",
                                Description = string.Format("CMDB-X Node use UNDEFINED User/Password Credential: {0}", entity.Auth)
                            });
                            bAllDefined = false;
                        }

                        // The SNMP slot sits on an optional related row, so a missing entitysnmp
                        // is treated like an empty reference.
                        if (entity.entitysnmp != null && !string.IsNullOrEmpty(entity.entitysnmp.Hosting) && !ldefinedCred.Any(m => String.Compare(m, entity.entitysnmp.Hosting, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - CMDB-X Node uses UNDEFINED SNMP Credential: {1}", entity.name, entity.entitysnmp.Hosting);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase=TestCount,
                                TestGroup=GlobalVariables.g_integrity_testgroup,
                                Severity="Error",
                                Location="CMDB-X",
                                ObjectName=entity.name,
                                Keywords="CMDB-X,SNMP Credential",
                                Description= string.Format("CMDB-X Node use UNDEFINED SNMP Credential: {0}", entity.entitysnmp.Hosting)
                            });
                            bAllDefined = false;
                        }

                        // The Hosting credential is matched against the same name list, but the
                        // label depends on the node's HostingEnv.
                        if (!string.IsNullOrEmpty(entity.Hosting) && !ldefinedCred.Any(m => String.Compare(m, entity.Hosting, true) == 0))
                        {
                            string strHostEnvironment = string.Empty;
                            // HostingEnv goes through Int2Enum, with UNKNOWN passed as the
                            // fallback.
                            switch (entity.HostingEnv.Int2Enum(HostingEnvironment.UNKNOWN))
                            {
                                case HostingEnvironment.MICROSOFTAZURE: strHostEnvironment = "Azure"; break;
                                case HostingEnvironment.HYPERV: strHostEnvironment = "Hyper-V"; break;
                                case HostingEnvironment.VMWARE: strHostEnvironment = "VMware"; break;
                                case HostingEnvironment.XENSERVER: strHostEnvironment = "Xen Server"; break;
                                case HostingEnvironment.UNKNOWN: break;
                            }

                            // Only the four named environments produce a label. With UNKNOWN, an
                            // undefined Hosting credential is neither logged nor recorded, and
                            // bAllDefined stays unchanged.
                            if (!string.IsNullOrEmpty(strHostEnvironment))
                            {
                                log.ErrorFormat("(Error) {0} - CMDB-X Node uses UNDEFINED {2} Credential: {1}", entity.name, entity.Hosting, strHostEnvironment);
                                GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                                {
                                    TestCase = TestCount,
                                    TestGroup = GlobalVariables.g_integrity_testgroup,
                                    Severity = "Error",
                                    Location = "CMDB-X",
                                    ObjectName = entity.name,
                                    Keywords = "CMDB-X,User/Password Credential",
                                    Description = string.Format("CMDB-X Node use UNDEFINED {0} Credential: {1}", strHostEnvironment, entity.Hosting)
                                });
                                bAllDefined = false;
                            }
                        }
                    }

                    if (bAllDefined)
                        log.InfoFormat("All CMDB-X nodes uses DEFINED Credentials");
                }
            }
            catch (Exception ex)
            {
                // The current method's name comes from reflection, so the log shows which test
                // failed.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
        /// <summary>
        /// Starts a test case. It stores the name as the current test group and pre-increments
        /// TestCount through ref, so a counter starting at 0 labels the first banner "TEST CASE 1".
        /// The surrounding blank lines and asterisk rows set the test apart in the log.
        /// </summary>
        private static void LogTestCase(ref int TestCount, string name)
        {
            GlobalVariables.g_integrity_testgroup = name;

            log.Info("");
            log.Info("");
            log.Info("");
            log.Info("*******************************************************************************************");
            log.Info("***");
            log.InfoFormat("*** TEST CASE {0:n0} - {1}", ++TestCount, name);
            log.Info("***");
            log.Info("*******************************************************************************************");
            log.Info("");
            log.Info("");
            log.Info("");
        }
        /// <summary>
        /// Finds Windows compliance rules, used by relators, whose archive event ID filter is
        /// poorly configured. One record is added per returned row, and a summary is logged that
        /// lists each flagged rule name once.
        /// </summary>
        private static void TestComplianceRule(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Poorly Configured Windows Compliance Rule");
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                // The table to query is the rule value of the vendor whose abbrev is exactly
                // "PelvatraComplianceAutomator". If no vendor matches, the property access throws,
                // the catch logs it, and no summary is written.
                string stablerule= PelvatraOmegaRTInfo.VendorInfo.GetVendors().Where(m => m.abbrev == "PelvatraComplianceAutomator").FirstOrDefault().rule;

                using (var dbcontext = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext())
                {
                    List<string> lCompRule = new List<string>();

                    // Relators in test mode are included only when g_include_test_relator is set.
                    foreach (var relator in dbcontext.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList())
                    {
                        foreach (var rule in relator.omegarelatorrules.ToList())
                        {
                            // The prefix match ignores case. Rule names are collected as found, so
                            // a rule used by two relators appears twice.
                            if (!string.IsNullOrEmpty(rule.assembly_prefix) && String.Compare(rule.assembly_prefix, "PelvatraComplianceAutomator", true) == 0)
                            {
                                lCompRule.Add(rule.rule);
                            }
                        }
                    }

                    // With no names the query is skipped, because an empty IN () list is not valid
                    // SQL.
                    if (lCompRule.Count > 0)
                    {
                        // Builds one numbered placeholder per name. For three names this gives
                        // "{0},{1},{2}", and the values are passed separately as the parameter
                        // array in the next call.
                        string strRule = string.Join(",", lCompRule.Select((m, i) => "{" + i + "}").ToList());

                        string strQuery = $"SELECT NAME, WCP_ARCHIVE_EVENT_ID FROM {stablerule} WHERE NAME IN ({strRule}) AND DISCRIMINATOR = 'omegasdkrulewindowscompliance' AND WCP_ARCHIVE_EVENT_ID IS NOT NULL ORDER BY NAME";

                        // SqlQuery maps the NAME and WCP_ARCHIVE_EVENT_ID columns onto
                        // ComplianceRow by name. The query excludes rows with a null ID string and
                        // sorts them by name.
                        foreach (ComplianceRow row in dbcontext.Database.SqlQuery<ComplianceRow>(strQuery, lCompRule.Cast<object>().ToArray()).ToList())
                        {
                            bool bWellConfigured = true;

                            // The ID string is compared exactly and case-sensitively against this
                            // one literal.
                            if (row.WCP_ARCHIVE_EVENT_ID == "1-9999")
                            {
                                bWellConfigured = false;
                            }
                            else
                            {
                                IdFilter filter = new IdFilter(row.WCP_ARCHIVE_EVENT_ID);
                                // Any other string is parsed by IdFilter. It is poorly configured
                                // only if it has no include entries and at least one exclude
                                // entry. A filter with no entries at all passes.
                                if (!filter.Ids.Any(m => !m.bExclude))
                                {
                                    if (filter.Ids.Any(m => m.bExclude))
                                    {
                                        bWellConfigured = false;
                                    }
                                }
                            }

                            if (!bWellConfigured)
                            {
                                // Keyed by rule name, so a duplicate row overwrites the earlier
                                // entry and the summary shows each rule once.
                                dict[row.NAME] = row.WCP_ARCHIVE_EVENT_ID;

                                GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                                {
                                    TestCase = TestCount,
                                    TestGroup = GlobalVariables.g_integrity_testgroup,
                                    Severity = "Error",
                                    Location = "Pelvatra Compliance Automator",
                                    ObjectName = row.NAME,
                                    Keywords = "Windows Compliance Rule,Poorly Configured",
                                    Description = string.Format("Poorly Configured (Event ID: {0}). It will archive almost ALL Security Log events and consume huge volume of SQL DB Space", row.WCP_ARCHIVE_EVENT_ID)
                                });
                            }
                        }
                    }
                }

                // Picks the summary by how many distinct rules were flagged: none gives an info
                // line, one gives a single warning, and more give a numbered list.
                if (dict.Count == 0)
                {
                    log.Info("All Windows Compliance Rules used in Relator are properly configured");
                }
                else if (dict.Count == 1)
                {
                    string strRule= dict.Keys.First();
                    string strId = dict[strRule];

                    log.WarnFormat("(Warning) {0} - Poorly configured Windows Compliance Rule (Event ID: {1})\r\n\r\n*** It will archive almost ALL Security Log events and consume huge volume of SQL DB Space ***", strRule, strId);
                }
                else
                {
                    // The names are re-sorted because they come from dictionary keys. For example,
                    // flagged rules "B" and "A" are listed as "1. A (Event ID: …)" and then "2. B
                    // (Event ID: …)".
                    List<string> lkey = dict.Keys.ToList();
                    lkey.Sort();

                    string strMsg = "Following Windows Compliance Rules used in Relators are poorly configured.\r\n\r\n*** They will archive almost all Security Log events and consume huge volume of SQL DB Space ***" + Environment.NewLine;
                    for (int i = 0; i < lkey.Count; i++)
                    {
                        string strRule = lkey[i];
                        string strId = dict[strRule];

                        strMsg += Environment.NewLine + string.Format("{0}. {1} (Event ID: {2})", (i + 1), strRule, strId);
                    }

                    log.Warn(strMsg);
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }


        /// <summary>
        /// Reads one key from the SIEM config table. It returns key_value when a row exists, even
        /// if that value is null or empty, and defaultValue when there is no row or the lookup
        /// throws.
        /// </summary>
        public static string GetSIEMMobarStringValue(string keyname, string defaultValue = null)
        {
            string strResult = defaultValue;

            try
            {
                var config = PelvatraSIEM_DAL.PelvatraSIEM_COPIA.Get<PelvatraSIEM_DATA.Models.ConfigTable>(m => m.key_name == keyname);
                if (config != null)
                {
                    strResult = config.key_value;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return strResult;
        }

        /// <summary>
        /// Reads an integer setting from the SIEM config table. Values that are missing,
        /// unparsable, zero or negative become defaultValue. Positive values are capped at
        /// maxValue, and otherwise raised to minValue. For example, with min 10 and max 100: "250"
        /// gives 100, "5" gives 10, "0" and "abc" give defaultValue.
        /// </summary>
        public static int GetSIEMMobarIntValue(string keyname, int defaultValue, int? maxValue = null, int? minValue = null)
        {
            // defaultValue itself is returned unclamped, which lets callers pass 0 to detect "not
            // configured".
            int iResult = defaultValue;

            try
            {
                var config = PelvatraSIEM_DAL.PelvatraSIEM_COPIA.Get<PelvatraSIEM_DATA.Models.ConfigTable>(m => m.key_name == keyname);
                if (config != null)
                {
                    // TryParse writes 0 to iResult on failure, so the default has to be restored
                    // explicitly. The branches form an else-if chain, so at most one adjustment
                    // applies.
                    if (!int.TryParse(config.key_value, out iResult))
                    {
                        iResult = defaultValue;
                    }
                    else if (iResult <= 0)
                    {
                        iResult = defaultValue;
                    }
                    else if (maxValue.HasValue && iResult > maxValue.Value)
                    {
                        iResult = maxValue.Value;
                    }
                    else if (minValue.HasValue && iResult < minValue.Value)
                    {
                        iResult = minValue.Value;
                    }
                }
                else
                {
                    iResult = defaultValue;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return iResult;
        }

        /// <summary>
        /// Warns when the default archive repository, or any archive repository row, keeps data
        /// forever, meaning no positive retain_days is set.
        /// </summary>
        private static void TestArchiveRepositoryRetentionPolicy(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Archive Repository Has No Retention Policy");

            try
            {
                // The default repository is checked only when DEFAULT_REPOSITORY is missing, empty
                // or "{default}", compared without case.
                string strDefaultArchiveRep = GetSIEMMobarStringValue("DEFAULT_REPOSITORY");
                if (string.IsNullOrEmpty(strDefaultArchiveRep) || string.Compare(strDefaultArchiveRep, "{default}", true) == 0)
                {
                    // With 0 as the default, a missing, zero, negative or non-numeric
                    // DEFAULT_RETAIN_DAYS all come back as 0 and all trigger the warning.
                    int iDefaultRetainDays = GetSIEMMobarIntValue("DEFAULT_RETAIN_DAYS", 0); 
                    if (iDefaultRetainDays <= 0)
                    {
                        log.Warn("(Warning) Default Archive Repository DOES NOT have retention policy");
                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                        {
                            TestCase = TestCount,
                            TestGroup = GlobalVariables.g_integrity_testgroup,
                            Severity = "Warning",
                            Location = "Archive Repository",
                            ObjectName = "{default}",
                            Keywords = "Retention Policy",
                            Description ="Default Archive Repository DOES NOT have retention policy defined"
                        });
                    }
                }

                using (var dbcontext = PelvatraSIEM_DAL.PelvatraSIEM_COPIA.GetDbContext())
                {
                    foreach (var aorep in dbcontext.archiverepositorys.ToList())
                    {
                        // A retain_days of zero or less means no retention. Each repository
                        // produces either a warning record or an info line.
                        if (aorep.retain_days <= 0)
                        {
                            log.WarnFormat("(Warning) {0} - Archive Repository DOES NOT have retention policy defined", aorep.name);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Warning",
                                Location = "Archive Repository",
                                ObjectName = aorep.name,
                                Keywords = "Retention Policy",
                                Description = "Archive Repository DOES NOT have retention policy defined"
                            });
                        }
                        else
                        {
                            log.InfoFormat("{0} - Archive Repository has retention policy defined", aorep.name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Same lookup as the SIEM string reader, but against the AOF config table.
        /// </summary>
        public static string GetAOFMobarStringValue(string keyname, string defaultValue = null)
        {
            string strResult = defaultValue;

            try
            {
                var config = AOF_DAL.AOF_COPIA.Get<AOF_DATA.Models.ConfigTable>(m => m.key_name == keyname);
                if (config != null)
                {
                    strResult = config.key_value;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return strResult;
        }

        /// <summary>
        /// Same rules as the SIEM integer reader: unusable or non-positive values give
        /// defaultValue, and positive values are capped at maxValue or raised to minValue. Only the
        /// config store differs.
        /// </summary>
        public static int GetAOFMobarIntValue(string keyname, int defaultValue, int? maxValue = null, int? minValue = null)
        {
            int iResult = defaultValue;

            try
            {
                var config = AOF_DAL.AOF_COPIA.Get<AOF_DATA.Models.ConfigTable>(m => m.key_name == keyname);
                if (config != null)
                {
                    if (!int.TryParse(config.key_value, out iResult))
                    {
                        iResult = defaultValue;
                    }
                    else if (iResult <= 0)
                    {
                        iResult = defaultValue;
                    }
                    else if (maxValue.HasValue && iResult > maxValue.Value)
                    {
                        iResult = maxValue.Value;
                    }
                    else if (minValue.HasValue && iResult < minValue.Value)
                    {
                        iResult = minValue.Value;
                    }
                }
                else
                {
                    iResult = defaultValue;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return iResult;
        }


        /// <summary>
        /// Warns when the default datastore lacks retention, and lists, for each datastore, which
        /// stored intervals have no retention set.
        /// </summary>
        private static void TestDataStoreRetentionPolicy(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Data Store Has No Retention Policy");

            try
            {
                // The default is checked under the same conditions as the archive test: a missing,
                // empty or "{default}" name, and DEFAULT_RETAIN_DAYS not positive.
                string strDefaultDataStore = GetAOFMobarStringValue("DEFAULT_DATASTORE");
                if (string.IsNullOrEmpty(strDefaultDataStore) || string.Compare(strDefaultDataStore, "{default}", true) == 0)
                {
                    int iDefaultRetainDays = GetAOFMobarIntValue("DEFAULT_RETAIN_DAYS", 0);
                    if (iDefaultRetainDays <= 0)
                    {
                        log.Warn("(Warning) Default Datastore DOES NOT have retention policy");
                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                        {
                            TestCase = TestCount,
                            TestGroup = GlobalVariables.g_integrity_testgroup,
                            Severity = "Warning",
                            Location = "Datastore",
                            ObjectName = "{default}",
                            Keywords = "Retention Policy",
                            Description = "Default Datastore DOES NOT have retention policy defined"
                        });
                    }
                }
                using (var dbcontext = AOF_DAL.AOF_COPIA.GetDbContext())
                {
                    foreach (var ds in dbcontext.datastores.ToList())
                    {
                        // Collects labels for this datastore's unretained intervals, so a
                        // datastore produces at most one record.
                        List<string> lLackIntervals = new List<string>();

                        // Raw data counts only when save_raw_data maps to DEFAULTTODB, which is
                        // also the fallback passed to Int2Enum, and keep_raw_sharding is zero or
                        // less.
                        if (ds.save_raw_data.Int2Enum(AOFCommon.DS_SAVERAW.DEFAULTTODB) == AOFCommon.DS_SAVERAW.DEFAULTTODB && ds.keep_raw_sharding <= 0)
                        {
                            lLackIntervals.Add("Raw");
                        }

                        if (ds.datastorecustomintervals != null)
                        {
                            // Sorted by interval_unit so the labels come out in a stable unit
                            // order.
                            foreach (AOF_DATA.Models.DataStoreCustomIntervalTable customint in ds.datastorecustomintervals.OrderBy(x => x.interval_unit).ToList())
                            {
                                if (customint.keep_sharding <= 0)
                                {
                                    // HOUR is the fallback for unit values Int2Enum cannot map.
                                    // Units other than the three listed add no label.
                                    switch (customint.interval_unit.Int2Enum(AOFCommon.DS_INTERVAL.HOUR))
                                    {
                                        // The interval uses group separators and an "s" for plural
                                        // values. For example, 15 minutes gives "15 Minutes", 1
                                        // hour gives "1 Hour", and 1500 minutes gives "1,500
                                        // Minutes".
                                        case AOFCommon.DS_INTERVAL.MINUTE: lLackIntervals.Add($"{customint.interval:n0} Minute{(customint.interval > 1 ? "s" : "")}"); break;
                                        case AOFCommon.DS_INTERVAL.HOUR: lLackIntervals.Add($"{customint.interval:n0} Hour{(customint.interval > 1 ? "s" : "")}"); break;
                                        case AOFCommon.DS_INTERVAL.DAY: lLackIntervals.Add($"{customint.interval:n0} Day{(customint.interval > 1 ? "s" : "")}"); break;
                                    }
                                }
                            }
                        }

                        // A non-empty list produces one warning with comma-joined labels, such as
                        // "Raw,1 Hour,7 Days". An empty list logs that all intervals have
                        // retention.
                        if (lLackIntervals.Count>0)
                        {
                            log.WarnFormat("(Warning) {0} - Datastore DOES NOT have retention policy defined for intervals: {1}", ds.name, string.Join(",",lLackIntervals));
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Warning",
                                Location = "Datastore",
                                ObjectName = ds.name,
                                Keywords = "Retention Policy",
                                Description = $"Datastore DOES NOT have retention policy defined for intervals: {string.Join(",", lLackIntervals)}"
                            });
                        }
                        else
                        {
                            log.InfoFormat("{0} - Datastore has retention policy defined for all intervals", ds.name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Counts event console rows with STATUS = 0 and warns once the count reaches the
        /// threshold.
        /// </summary>
        private static void TestPendingEvents(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Too Many Pending Events");

            try
            {
                using (var dbcontext = AAM_DAL.AAM_COPIA.GetDbContext())
                {
                    string strQuery = "SELECT COUNT(*) FROM VALNEVO_AAM_CONSOLE WHERE STATUS = 0";

                    // COUNT(*) always returns exactly one row, so First does not throw on an empty
                    // table.
                    int iCount = dbcontext.Database.SqlQuery<int>(strQuery).First();

                    // The threshold is 100: a count of 99 logs info, while exactly 100 takes the
                    // warning branch.
                    if (iCount < 100)
                    {
                        log.InfoFormat("Pending Event# = {0:n0} (<100)",iCount);
                    }
                    else
                    {
                        log.Warn("(Warning) Too Many Pending Events (>100) Please manage product more actively");
                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                        {
                            TestCase = TestCount,
                            TestGroup = GlobalVariables.g_integrity_testgroup,
                            Severity = "Warning",
                            Location = "Pelvatra Alert Mechanism",
                            ObjectName = "Event Console",
                            Keywords = "Pending Events",
                            Description = "Too many Pending events. Please manage product more actively"
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
    }
}
