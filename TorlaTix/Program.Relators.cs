/*
 * Handles relator commands for the TorlaTix command line, driven entirely by settings in
 * GlobalVariables. SetRelators takes one of two paths: operations that work on backups build a
 * command line and run PelvatraOmegaBKU.exe, while the other operations load matching
 * omegarelators rows, change them, save each one and log a user event. The file also holds
 * supporting steps: deriving the engine alias from the assembly folder, requiring a local
 * administrator, and checking the password given on the command line. Each of these checks throws
 * MyUserException on failure. The audit helpers make a DbAuditUser whose save callback is
 * SaveAuditLogs, so audit logs are written through a PelvatraGSO context.
 */
using PelvatraCommon;
using PelvatraDbAudit;
using PelvatraOmega_DATA;
using PelvatraOmega_DAL;
using PelvatraOmegaCommon;
using PelvatraOmegaCore.Notification;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;

namespace TorlaTix
{
    partial class Program
    {
        #region SetRelators
        /// <summary>
        /// Applies g_relator_operation to the relators chosen by g_value. Backup operations end
        /// inside the first big branch and never reach the database code. Every other operation
        /// edits matching rows one at a time. Bad or missing input throws MyUserException.
        /// </summary>
        private static void SetRelators()
        {
            string[] names;
            // An empty /name is allowed only for operations that can act on everything, and for
            // those it becomes "*". Every other operation, TURN_ON_RELATOR included, needs an
            // explicit name.
            if (string.IsNullOrEmpty(GlobalVariables.g_value))
            {
                switch (GlobalVariables.g_relator_operation)
                {
                    case RELATOR_OPER.RESTORE_ENGINE:
                    case RELATOR_OPER.POOL_DYNAMIC:
                    case RELATOR_OPER.SCHEDULE_DYNAMIC:
                    case RELATOR_OPER.NOT_TEST_INACCESSIBLE:
                    case RELATOR_OPER.CROSS_CHECK:
                    case RELATOR_OPER.CROSS_CHECK_AND_SYNC:
                    case RELATOR_OPER.ASSIGN_ENGINE:
                    case RELATOR_OPER.LIST:
                        GlobalVariables.g_value = "*";
                        break;
                    default:
                        throw new MyUserException("Missing argument: /name");
                }
            }

            // This check runs after the defaulting above, so NONE with an empty name fails first
            // with the /name message.
            if (GlobalVariables.g_relator_operation == RELATOR_OPER.NONE)
            {
                throw new MyUserException("Missing argument: [/production | /test_mode | /suspend | /reactivate]");
            }

            // These operations are carried out by PelvatraOmegaBKU.exe, once for each backup in
            // g_nodes and one after another. This method then returns without touching the
            // database. An empty g_nodes does nothing.
            if (GlobalVariables.g_relator_operation == RELATOR_OPER.RESTORE_ENGINE || GlobalVariables.g_relator_operation == RELATOR_OPER.CROSS_CHECK || GlobalVariables.g_relator_operation == RELATOR_OPER.CROSS_CHECK_AND_SYNC || GlobalVariables.g_relator_operation == RELATOR_OPER.LIST || GlobalVariables.g_relator_operation == RELATOR_OPER.TURN_ON_RELATOR)
            {
                // q holds the text passed as /objects and starts as g_value unchanged.
                string q = GlobalVariables.g_value;
                // For cross-check and list, "*" means no filter: q becomes null, so /objects is
                // left off the command line.
                if (GlobalVariables.g_relator_operation == RELATOR_OPER.CROSS_CHECK || GlobalVariables.g_relator_operation == RELATOR_OPER.CROSS_CHECK_AND_SYNC || GlobalVariables.g_relator_operation == RELATOR_OPER.LIST)
                {
                    if (GlobalVariables.g_value == "*")
                        q = null;
                }
                else
                {
                    // For restore and turn-on, a plain name list, or one starting with "@", is
                    // passed through as it is. Folder mode or a wildcard instead triggers a lookup
                    // that turns the pattern into concrete relator names from the database; this
                    // includes the "*" defaulted for RESTORE_ENGINE.
                    if (!string.IsNullOrEmpty(GlobalVariables.g_value) && !GlobalVariables.g_value.StartsWith("@"))
                    {
                        if (GlobalVariables.g_use_relator_folder || GlobalVariables.g_value.IndexOf('*') >= 0 || GlobalVariables.g_value.IndexOf('?') >= 0)
                        {
                            List<string> a = new List<string>();
                            // Names are split on commas or semicolons and trimmed, so "A, B;C"
                            // gives A, B and C.
                            names = Array.ConvertAll(GlobalVariables.g_value.Split(new char[] { ',', ';' }), (p) => p.Trim());
                            using (PelvatraOmega_DataContext ctx = PelvatraOmega_COPIA.GetDbContext())
                            {
                                // Every relator row is loaded and filtered in memory, and a
                                // relator is kept as soon as any one of the names matches it.
                                foreach (var relator in ctx.omegarelators.ToList())
                                {
                                    bool bRet = false;
                                    foreach (string name in names)
                                    {
                                        if (name.IndexOf('*') >= 0 || name.IndexOf('?') >= 0)
                                        {
                                            // A name containing * or ? is turned into a regular
                                            // expression by Utilities.IsLikeRegEx. In folder mode
                                            // the expression is tested against each
                                            // backslash-separated, trimmed segment of folderPath;
                                            // otherwise it is tested against the relator name.
                                            var r = Utilities.IsLikeRegEx(name);
                                            if (GlobalVariables.g_use_relator_folder)
                                            {
                                                if (!string.IsNullOrEmpty(relator.folderPath))
                                                    bRet = Array.ConvertAll(relator.folderPath.Split(new char[] { '\\' }), (p) => p.Trim()).Any(m => r.IsMatch(m));
                                            }
                                            else
                                            {
                                                bRet = r.IsMatch(relator.name);
                                            }
                                        }
                                        else if (GlobalVariables.g_use_relator_folder)
                                        {
                                            // Without wildcards the comparison ignores case, so
                                            // for folderPath "Root\Sales" the name "sales" matches
                                            // the second segment. A relator with no folderPath
                                            // never matches in folder mode.
                                            if (!string.IsNullOrEmpty(relator.folderPath))
                                                bRet = Array.ConvertAll(relator.folderPath.Split(new char[] { '\\' }), (p) => p.Trim()).Any(m => string.Compare(name, m, true) == 0);
                                        }
                                        else
                                        {
                                            bRet = (string.Compare(name, relator.name, true) == 0);
                                        }
                                        if (bRet)
                                            break;
                                    }

                                    if (bRet)
                                        a.Add(relator.name);
                                }
                            }

                            if (a.Count <= 0)
                            {
                                log.InfoFormat("*** No matching Relator is found ({0})", GlobalVariables.g_value);
                                return;
                            }

                            // The matched names are joined with commas for /objects; relators
                            // Alpha and Beta give "Alpha,Beta".
                            q = string.Join(",", a);
                        }
                    }
                }

                foreach (string m in GlobalVariables.g_nodes)
                {
                    log.InfoFormat("Restore Relator Generator Settings from Pelvatra AT Backup ({0})", Path.GetFileName(m));
                    // Each child process gets its own command line built from the operation, the
                    // backup path m and the optional switches below.
                    using (Process p = new System.Diagnostics.Process())
                    {
                        p.StartInfo.FileName = Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "PelvatraOmegaBKU.exe");

                        // LIST and TURN_ON_RELATOR share the /relator switch. For LIST,
                        // g_relator_list_production adds /production when true, /test_mode when
                        // false, and neither otherwise. For example, backup x.bku with true and
                        // csv r.csv gives /bku="x.bku" /relator /production /csv:"r.csv".
                        if (GlobalVariables.g_relator_operation == RELATOR_OPER.LIST || GlobalVariables.g_relator_operation == RELATOR_OPER.TURN_ON_RELATOR)
                        {
                            p.StartInfo.Arguments = string.Format("/bku=\"{0}\" /relator", m);
                            if (GlobalVariables.g_relator_operation == RELATOR_OPER.TURN_ON_RELATOR)
                            {
                                p.StartInfo.Arguments += " /switch_on";
                            }
                            else
                            {
                                if (GlobalVariables.g_relator_list_production == true)
                                    p.StartInfo.Arguments += " /production";
                                else if (GlobalVariables.g_relator_list_production == false)
                                    p.StartInfo.Arguments += " /test_mode";
                            }

                            if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                                p.StartInfo.Arguments += string.Format(" /csv:\"{0}\"", GlobalVariables.g_csv);
                        }
                        else if (GlobalVariables.g_relator_operation == RELATOR_OPER.CROSS_CHECK)
                        {
                            p.StartInfo.Arguments = string.Format("/bku=\"{0}\" /cross_check", m);
                            if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                                p.StartInfo.Arguments += string.Format(" /csv:\"{0}\"", GlobalVariables.g_csv);
                        }
                        else if (GlobalVariables.g_relator_operation == RELATOR_OPER.CROSS_CHECK_AND_SYNC)
                        {
                            p.StartInfo.Arguments = string.Format("/bku=\"{0}\" /cross_check_and_sync", m);
                            // Only the sync variant passes /remove_test_mode, and only when
                            // g_remove_test_mode is set.
                            if (GlobalVariables.g_remove_test_mode)
                            {
                                p.StartInfo.Arguments += " /remove_test_mode";
                            }
                            if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                                p.StartInfo.Arguments += string.Format(" /csv:\"{0}\"", GlobalVariables.g_csv);
                        }
                        else
                        {
                            // RESTORE_ENGINE is the remaining case and takes no /csv option.
                            p.StartInfo.Arguments = string.Format("/bku=\"{0}\" /restore_engine", m);
                        }

                        // A null or empty q leaves /objects off the command line. When the
                        // lookup above matched nothing, no child process is started.
                        if (!string.IsNullOrEmpty(q))
                        {
                            p.StartInfo.Arguments += string.Format(" /objects=\"{0}\"", q);
                        }

                        // /simulate is appended only when g_CMDBX_Redundant_Merge equals false,
                        // and it applies to every backup operation alike.
                        if (GlobalVariables.g_CMDBX_Redundant_Merge == false)
                        {
                            p.StartInfo.Arguments += " /simulate";
                        }

                        // UseShellExecute must be false for standard output redirection to work.
                        // Output is read asynchronously, so the child does not stall on a full
                        // pipe while this process waits.
                        p.StartInfo.UseShellExecute = false;
                        p.StartInfo.CreateNoWindow = true;
                        p.StartInfo.RedirectStandardOutput = true;
                        p.OutputDataReceived += new DataReceivedEventHandler((sender, e) =>
                        {
                            // A null Data marks the end of the output stream and is not logged.
                            if (e.Data != null)
                                log.Info(e.Data);
                        });
                        p.Start();
                        // BeginOutputReadLine must come after Start. WaitForExit() without a
                        // timeout also waits for the redirected output to drain, so every child
                        // line is logged before the next backup starts.
                        p.BeginOutputReadLine();
                        p.WaitForExit();
                    }
                }
                return;
            }

            // For database operations, "@path" reads one name per line from that file and trims
            // each; a missing file throws. Blank lines become empty names.
            if (GlobalVariables.g_value.StartsWith("@"))
            {
                string file = GlobalVariables.g_value.Substring(1);
                if (!File.Exists(file))
                    throw new MyUserException("File does not exist: {0}", file);
                names = File.ReadAllLines(file).Select(m => m.Trim()).ToArray();
            }
            else
            {
                names = Array.ConvertAll(GlobalVariables.g_value.Split(new char[] { ',', ';' }), (p) => p.Trim());
            }

            using (PelvatraOmega_DataContext ctx = PelvatraOmega_COPIA.GetDbContext())
            {
                List<PelvatraOmega_DATA.Models.OmegaRelatorTable> rs;
                bool folderOrWildCard = false;
                // The wildcard test reads g_value itself, so with "@path" it looks at the path,
                // not at the names in the file. When it applies, candidate rows are loaded broadly
                // and filtered in memory below; otherwise the exact names go into the query.
                if (GlobalVariables.g_use_relator_folder || GlobalVariables.g_value.IndexOf('*') >= 0 || GlobalVariables.g_value.IndexOf('?') >= 0)
                {
                    switch (GlobalVariables.g_relator_operation)
                    {
                        // TESTMODE loads only relators not yet in test mode, and PRODUCTION only
                        // those that are, so relators already in the target mode are never saved
                        // or logged.
                        case RELATOR_OPER.TESTMODE:
                            rs = ctx.omegarelators.Where(m => m.testmode == false).ToList();
                            break;
                        case RELATOR_OPER.PRODUCTION:
                            rs = ctx.omegarelators.Where(m => m.testmode == true).ToList();
                            break;
                        default:
                            rs = ctx.omegarelators.ToList();
                            break;
                    }
                    folderOrWildCard = true;
                }
                else
                {
                    switch (GlobalVariables.g_relator_operation)
                    {
                        case RELATOR_OPER.TESTMODE:
                            rs = ctx.omegarelators.Where(m => names.Contains(m.name) && m.testmode == false).ToList();
                            break;
                        case RELATOR_OPER.PRODUCTION:
                            rs = ctx.omegarelators.Where(m => names.Contains(m.name) && m.testmode == true).ToList();
                            break;
                        // Other operations load every named relator whatever its state; the switch
                        // further down skips those that need no change.
                        default:
                            rs = ctx.omegarelators.Where(m => names.Contains(m.name)).ToList();
                            break;
                    }
                }
                foreach (var r in rs)
                {
                    // The matching rules are the same as in the backup lookup: any name may match,
                    // plain names ignore case, and folder mode checks each path segment. Relators
                    // that match no name are skipped.
                    if (folderOrWildCard)
                    {
                        bool bRet = false;
                        foreach (string name in names)
                        {
                            if (name.IndexOf('*') >= 0 || name.IndexOf('?') >= 0)
                            {
                                var rg = Utilities.IsLikeRegEx(name);
                                if (GlobalVariables.g_use_relator_folder)
                                {
                                    if (!string.IsNullOrEmpty(r.folderPath))
                                        bRet = Array.ConvertAll(r.folderPath.Split('\\'), (p) => p.Trim()).Any(m => rg.IsMatch(m));
                                }
                                else
                                {
                                    bRet = rg.IsMatch(r.name);
                                }
                            }
                            else if (GlobalVariables.g_use_relator_folder)
                            {
                                if (!string.IsNullOrEmpty(r.folderPath))
                                    bRet = Array.ConvertAll(r.folderPath.Split('\\'), (p) => p.Trim()).Any(m => string.Compare(name, m, true) == 0);
                            }
                            else
                            {
                                bRet = (string.Compare(name, r.name, true) == 0);
                            }
                            if (bRet)
                                break;
                        }

                        if (!bRet)
                            continue;
                    }

                    // newMode is the text put into the user event, naming the state the relator
                    // was set to.
                    string newMode = string.Empty;

                    switch (GlobalVariables.g_relator_operation)
                    {
                        case RELATOR_OPER.TESTMODE:
                            r.testmode = true;
                            newMode = "Test Mode";
                            break;
                        case RELATOR_OPER.PRODUCTION:
                            r.testmode = false;
                            newMode = "Production Mode";
                            break;
                        case RELATOR_OPER.SUSPEND:
                            // Suspending records the current UTC time and g_iSuspendMinutes,
                            // replacing any earlier suspension values.
                            r.suspend_start_time_utc = DateTime.UtcNow;
                            r.suspend_minutes = GlobalVariables.g_iSuspendMinutes;
                            newMode = "Suspended Mode";
                            break;
                        case RELATOR_OPER.REACTIVATE:
                            // A relator with no start time and zero or null minutes counts as not
                            // suspended, so it is skipped without saving or logging.
                            if (r.suspend_start_time_utc == null && r.suspend_minutes.GetValueOrDefault() == 0)
                                continue;
                            r.suspend_start_time_utc = null;
                            r.suspend_minutes = 0;
                            newMode = "Reactivated Mode";
                            break;
                        case RELATOR_OPER.POOL_DYNAMIC:
                            // Relators whose pool_id is already -1 are skipped; others are set to
                            // -1.
                            if (r.pool_id == -1)
                                continue;
                            r.pool_id = -1;
                            newMode = "Pool Dynamic";
                            break;
                        case RELATOR_OPER.SCHEDULE_DYNAMIC:
                            // The relator is skipped when it has no schedules or all of them are
                            // already dynamic; otherwise every schedule is set dynamic.
                            if (r.omegarelatorschedules == null || 
                                !r.omegarelatorschedules.Any(m => !m.dynamic))
                                continue;
                            foreach (var s in r.omegarelatorschedules.ToList())
                            {
                                s.dynamic = true;
                            }
                            newMode = "Schedule Dynamic";
                            break;
                        case RELATOR_OPER.NOT_TEST_INACCESSIBLE:
                            // Any prerequisite rule excludes the relator. Otherwise the flag is
                            // set to true when no rule name starts with SLA_ or NDE_, and to false
                            // when one does. A relator whose flag already holds that value is
                            // skipped.
                            if (r.omegarelatorrules != null && 
                                r.omegarelatorrules.Any(m => m.prerequisite))
                                continue;
                            if (r.omegarelatorrules == null || 
                                !r.omegarelatorrules.Any(m => m.rule.StartsWith("SLA_") || m.rule.StartsWith("NDE_")))
                            {
                                if (r.not_run_rules_on_inaccessible_node)
                                    continue;
                                r.not_run_rules_on_inaccessible_node = true;
                                newMode = "Not Test Inaccessible Node";
                            }
                            else
                            {                                
                                if (!r.not_run_rules_on_inaccessible_node)
                                    continue;
                                r.not_run_rules_on_inaccessible_node = false;
                                newMode = "Test Inaccessible Node";
                            }
                            break;
                        case RELATOR_OPER.ASSIGN_ENGINE:
                            // Each omegarelatormgroups entry whose mgroup is a key in
                            // g_AssignEngines gets the mapped engine. With mapping G1→E2, a G1
                            // group on E1 moves to E2, while a G1 group already on E2 counts as no
                            // change. A relator with no change at all is logged and skipped.
                            bool bSuccessful = false;
                            if (r.omegarelatormgroups != null)
                            {
                                foreach (var m in r.omegarelatormgroups.ToList())
                                {
                                    if (GlobalVariables.g_AssignEngines.ContainsKey(m.mgroup))
                                    {
                                        string assignEngine = GlobalVariables.g_AssignEngines[m.mgroup];
                                        if (m.engine != assignEngine)
                                        {
                                            m.engine = assignEngine;
                                            bSuccessful = true;
                                        }
                                    }
                                }
                            }
                            if (!bSuccessful)
                            {
                                log.InfoFormat("No Change in Relator '{0}'", r.name);
                                continue;
                            }

                            newMode = "Generator Assignment";
                            break;
                    }

                    // Only relators that get through the switch reach this point. The header is
                    // reset and the checksum is computed after the fields change, so md5_checksum
                    // is taken from the new values.
                    r.record_header.Initialize();
                    r.record_header.md5_checksum = r.calculateCheckSum();
                    // SaveChanges runs once per relator, so relators handled before a failure stay
                    // saved.
                    ctx.SaveChanges();
                    // The event names the relator and its new mode, and the "Operated At" slot
                    // receives the machine name.
                    LogUserEvent("Pelvatra Omega", Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName, (int)NotificationEventType.Information, "TorlaTix",
                        "Installation Path", "Successfully Set Relator '{0}' to {1} \r\nOperated By: {2}\r\nOperated At: {3}", r.name, newMode, Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
                }
            }
        }
        #endregion

        /// <summary>
        /// When no alias is set, takes the text after the first '@' in the assembly's folder name,
        /// so folder "Engine@East" gives "East". A folder without '@' leaves the alias unset. The
        /// folder name is also written to the console, and the finally block logs EngineName on
        /// every exit, including the early return and exceptions.
        /// </summary>
        private static void DetermineEngineAlias()
        {
            try
            {
                if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                    return;

                string sEngineFolder = Path.GetFileName(Utilities.GetCurrentAssemblyDirectory());
                Console.WriteLine(sEngineFolder);
                int i = sEngineFolder.IndexOf('@');
                if (i >= 0)
                    GlobalVariables.g_EngineAlias = sEngineFolder.Substring(i + 1);
            }
            finally
            {
                log.Info(Utilities.PairValues("Pelvatra Omega Generator", GlobalVariables.EngineName));
            }
        }

        /// <summary>
        /// Throws unless the current Windows identity is in the built-in Administrators role. Under
        /// UAC, a non-elevated process run by an administrator fails this check.
        /// </summary>
        private static void TestLocalAdministrator()
        {
            // Determine whehter it's a local administrator				
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    throw new MyUserException("Only local Administrator can run this CLI utility");
                }
            }
        }

        /// <summary>
        /// Compares the /Pelvatra_Password argument with the password configured for this engine,
        /// returning normally on a match and throwing MyUserException otherwise.
        /// </summary>
        private static void TestPelvatraPassword()
        {
            string enginePelvatraPassword;
            // Non-agent engines read the password from common settings. An agent reads it from
            // PelvatraOmegaAgent.exe.config in its registry home path, or in this assembly's
            // directory when that lookup fails.
            if (GlobalVariables.g_eEngineType != EngineType.Offload)
                enginePelvatraPassword = PelvatraGSOHelper.Helper.GetCommonMobarStringValue("TEST_PASSWORD");
            else
            {
                // GetHomePathByReg looks up the home path for EngineName under the product key;
                // when it returns false, the assembly directory is used instead.
                if (!Utilities.GetHomePathByReg(@"Software\Pelvatra\PELVATRA_OMEGA", GlobalVariables.EngineName, out var executionPath))
                    executionPath = Utilities.GetCurrentAssemblyDirectory();

                // A missing pelvatra_password key yields null through ?.Value, which then falls
                // through to the default below.
                enginePelvatraPassword = Utilities.GetExternalConfiguration(Path.Combine(executionPath, "PelvatraOmegaAgent.exe.config")).AppSettings.Settings["pelvatra_password"]?.Value;
            }

            // An empty or missing setting falls back to a built-in default, so an engine with no
            // configured password still requires that value on the command line.
            if (string.IsNullOrEmpty(enginePelvatraPassword))
                enginePelvatraPassword = "Pelvatra Omega";

            // Spaces and case are ignored on both sides, so "pelvatra omega" matches
            // "PelvatraOmega".
            if (enginePelvatraPassword?.Replace(" ", "")?.ToUpper() != GlobalVariables.g_test_password?.Replace(" ", "")?.ToUpper())
            {
                // A missing /Pelvatra_Password is reported only after the comparison fails.
                if (string.IsNullOrEmpty(GlobalVariables.g_test_password))
                {
                    throw new MyUserException("Missing argument: /Pelvatra_Password");
                }

                throw new MyUserException("Invalid Pelvatra Password");
            }
        }

        #region DbAuditContext
        /// <summary>
        /// Acts as the fnExternalSaveAuditLogs callback: it opens a PelvatraGSO context for
        /// auditUser, writes the logs under batchId, and disposes the context when done.
        /// </summary>
        public static void SaveAuditLogs(List<DbAuditLog> auditLogs, Guid batchId, DbAuditUser auditUser)
        {
            using (PelvatraGSO_DATA.PelvatraGSO_DataContext ctx = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext(auditUser))
            {
                ctx.SaveAuditLogs(auditLogs, batchId);
            }
        }
        /// <summary>
        /// Builds the audit identity for the current Windows user, written as domain/user with a
        /// forward slash, for the given workstation and optional object name at GENERAL level.
        /// fnExternalSaveAuditLogs points back at SaveAuditLogs, so audit logs from this user are
        /// written through it.
        /// </summary>
        public static DbAuditUser GetDbAuditUser(string workststion, string objectname = null)
        {
            return new DbAuditUser()
            {
                user = string.Format("{0}/{1}", Environment.UserDomainName, Environment.UserName),
                workstation = workststion,
                objectname = objectname,
                fnExternalSaveAuditLogs = SaveAuditLogs,
                level = DbAuditLogLevel.GENERAL
            };
        }
        #endregion
    }
}
