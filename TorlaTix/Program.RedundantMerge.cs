/*
 * Merges duplicate entity records into one surviving primary, rewrites static monitoring-group
 * node lists to use the surviving name, and groups host names whose resolved IP addresses overlap.
 * It also handles the integrity-check run: logger and work-folder setup, CSV export, a stitched
 * summary log and emailing the results. The name-to-IP map from ResolveHostIPList is the input
 * CombineNBWithSameIPAddress expects, and Merge finishes by calling FixMGroups with the names it
 * folded away. The integrity steps depend on shared GlobalVariables paths, so their order matters:
 * ConfigureLogger sets the work folder and interactive log path, ExportCSV writes
 * IntegrityCSVPath, StitchLogs writes LogPath, and EmailIntegrity reads both.
 * GlobalVariables.g_CMDBX_Redundant_Merge decides whether merge changes are saved or only logged
 * as a simulation.
 */
using PelvatraAtlas_DATA;
using PelvatraAtlas_DATA.Models;
using PelvatraAtlas_DAL;
using PelvatraCommon;
using PelvatraOmega_DATA;
using PelvatraOmega_DAL;
using CsvHelper;
using log4net;
using log4net.Layout;
using Newtonsoft.Json.Linq;
using SharedCode;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// Folds every entity after the first into the first one, using type-specific merge helpers
        /// plus a common merge, and removes the folded entities from the context. The database is
        /// written only when g_CMDBX_Redundant_Merge is true. Otherwise the run is logged as a
        /// simulation and the tracked entities are changed but not saved here.
        /// </summary>
        private static void Merge(PelvatraAtlas_DataContext context, List<EntityTable> servers)
        {
            try
            {
                string DeviceType = string.Empty;

                // The list must hold at least one entity; its first element is the one that
                // survives and takes in the others.
                EntityTable primary = servers.First();

                // This removes the primary from the caller's own list, so afterwards that list
                // holds only the entities to fold in.
                servers.Remove(primary);

                // The names are captured before the loop; skipped switches are taken out of the
                // list again so FixMGroups leaves their nodes alone.
                List<string> merged = servers.Select(m => m.name).ToList();

                // Sorting orders the names in the "Removed:" log line and in the list passed to
                // FixMGroups; for example ["srv-b","srv-a"] is logged as "srv-a,srv-b".
                merged.Sort();
            
                foreach(EntityTable entity in servers)
                {
                    if(entity is IpDeviceTable)
                    {
                        IpDeviceTable ipDevice = entity as IpDeviceTable;
                        // A switch is skipped only when all three of snmp, backup and console are
                        // set; if any of them is null it is merged like any other entity.
                        if(ipDevice.entitysnmp != null && ipDevice.ipdevicebackup != null && ipDevice.ipdeviceconsole != null)
                        {
                            log.InfoFormat("SKIPPED merging Managed Switch '{0}' to {1}. Reason: Device Backup Configuration is used", ipDevice.name, primary.name);

                            merged.Remove(ipDevice.name);

                            continue;
                        }
                    }

                    // The helper is chosen by the primary's type, not by the merged entity's type.
                    // ESX objects and IP devices get only the common merge. DeviceType is used
                    // only in the log line after the loop.
                    if (primary is WindowServerTable)
                    {
                        DeviceType = "Windows";

                        SqlExtension.MergeWindows(primary as WindowServerTable, entity);
                    }
                    else if (primary is UnixServerTable)
                    {
                        DeviceType = "LINUX/Unix";

                        SqlExtension.MergeUnix(primary as UnixServerTable, entity);
                    }
                    else if (primary is VMwareObjectTable)
                    {
                        DeviceType = "ESX";
                    }
                    else if (primary is IpDeviceTable)
                    {
                        DeviceType = "IP Device";
                    }
                    // The common merge runs for each entity that was not skipped, after any
                    // type-specific merge.
                    SqlExtension.MergeCommon(primary, entity);

                    // Removing the entity from the context only marks it for deletion; the row
                    // goes away only when SaveChanges runs below.
                    context.entitys.Remove(entity);
                }

                // The header is reset and the checksum is computed after all merges, and in that
                // order, so the checksum covers the merged content and the fresh header.
                primary.record_header.Initialize();

                primary.record_header.md5_checksum = primary.calculateCheckSum();

                if (GlobalVariables.g_CMDBX_Redundant_Merge == true)
                {
                    context.SaveChanges();

                    log.InfoFormat("MERGED {0} machine '{1}' (Removed: {2})", DeviceType, primary.name, string.Join(",", merged));
                }
                else
                {
                    log.InfoFormat("(SIMULATION) MERGED {0} machine '{1}' (Removed: {2})", DeviceType, primary.name, string.Join(",", merged));
                }

                // FixMGroups is called in both real and simulation mode and checks the same flag
                // before saving. Skipped switches were already removed from merged, so group
                // entries naming them stay unchanged.
                FixMGroups(context, primary.name, merged);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Failed to Merge Windows machine '{0}'. Exception: {1}", servers.First().name, ex.ExceptionSimpleToString());
            }
        }

        /// <summary>
        /// Scans every static monitoring group (not dynamic, no SQL query). In both its include and
        /// exclude lists, each node that matches one of old_names case-insensitively is replaced
        /// with NETBIOS, and a changed list is then de-duplicated and sorted. For example, include
        /// "a,B,c" with old_names ["b","c"] and NETBIOS "p" becomes "a,p,p", then "a,p". A list
        /// with no match keeps its original order and text.
        /// </summary>
        private static void FixMGroups(PelvatraAtlas_DataContext context, string NETBIOS, List<string> old_names)
        {
            try
            {
                // ToList loads the groups into memory first, so groups can be changed and saved
                // while the loop is still running.
                foreach (MonitoringGroupTable mGroup in context.monitoringgroups.ToList())
                {
                    if (mGroup.dynamic == false && string.IsNullOrEmpty(mGroup.sql_query))
                    {
                        bool changed = false;

                        if (string.IsNullOrEmpty(mGroup.include_nodes_string) == false)
                        {
                            // The split does not trim, so an entry written as " b" with a leading
                            // space does not match the old name "b".
                            List <string> custom_nodes = mGroup.include_nodes_string.Split(',').ToList();

                            List<string> new_nodes = new List<string>();

                            bool found = false;

                            foreach(string custom_node in custom_nodes)
                            {
                                if(old_names.Any(m => string.Compare(m, custom_node, true) == 0) == true)
                                {
                                    new_nodes.Add(NETBIOS);

                                    found = true;
                                }
                                else
                                {
                                    new_nodes.Add(custom_node);
                                }
                            }

                            if (found)
                            {
                                // Distinct collapses the repeated NETBIOS entries that appear when
                                // several old names were present in the same list.
                                new_nodes = new_nodes.Distinct().ToList();

                                new_nodes.Sort();

                                mGroup.include_nodes_string = string.Join(",", new_nodes);

                                changed = true;
                            }
                        }

                        // The exclude list gets the same replacement, de-duplication and sort as
                        // the include list.
                        if (string.IsNullOrEmpty(mGroup.exclude_nodes_string) == false)
                        {
                            List<string> custom_nodes = mGroup.exclude_nodes_string.Split(',').ToList();

                            List<string> new_nodes = new List<string>();

                            bool found = false;

                            foreach (string custom_node in custom_nodes)
                            {
                                if (old_names.Any(m => string.Compare(m, custom_node, true) == 0) == true)
                                {
                                    new_nodes.Add(NETBIOS);

                                    found = true;
                                }
                                else
                                {
                                    new_nodes.Add(custom_node);
                                }
                            }

                            if (found)
                            {
                                new_nodes = new_nodes.Distinct().ToList();

                                new_nodes.Sort();

                                mGroup.exclude_nodes_string = string.Join(",", new_nodes);

                                changed = true;
                            }
                        }

                        // Only a changed group gets a new header and checksum. In a real run each
                        // changed group is saved with its own SaveChanges call.
                        if(changed)
                        {
                            mGroup.record_header.Initialize();
                            mGroup.record_header.md5_checksum = mGroup.calculateCheckSum();

                            if (GlobalVariables.g_CMDBX_Redundant_Merge == true)
                            {
                                context.SaveChanges();

                                log.InfoFormat("UPDATED Monitoring Group '{0}' (Machine: {1})", mGroup.name, NETBIOS);
                            }
                            else
                            {
                                log.InfoFormat("(SIMULATION) UPDATED Monitoring Group '{0}' (Machine: {1})", mGroup.name, NETBIOS);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                log.ErrorFormat("Failed to update Monitoring Group for machine '{0}'. Exception: {1}", NETBIOS, ex.ExceptionSimpleToString());
            }
        }

        /// <summary>
        /// Maps each key of dictNB to a list of IP addresses. Keys that already parse as IP
        /// addresses map to themselves. Every other key is wrapped in a HostIPAddressParam and
        /// handed to HostIPAddressParam.ResolveIPProc on the thread pool, with at most 30 running
        /// at once; the rest wait in the static dataList queue. All workers get the same
        /// dictionary, which is returned after the queue is empty and no task is counted as
        /// running.
        /// </summary>
        private static Dictionary<string, List<string>> ResolveHostIPList(ref Dictionary<string, List<EntityTable>> dictNB)
        {
            Dictionary<string, List<string>> dictNB2IPList = new Dictionary<string, List<string>>();

            try
            {
                // The counter is static and shared across calls, so it is reset before any work is
                // queued.
                HostIPAddressParam.runningTasks = 0;

                foreach(string NETBIOS in dictNB.Keys.ToList())
                {
                    List<string> ip_list = null;

                    try
                    {
                        IPAddress.Parse(NETBIOS);

                        //This is an IP address
                        ip_list = new List<string> { NETBIOS };

                        // Workers for earlier host names may be writing the map already.
                        lock (HostIPAddressParam.dataList)
                            dictNB2IPList[NETBIOS] = ip_list;
                    }
                    catch
                    {
                        // The lookup target is the entity whose name equals the key (ignoring
                        // case): its alternative_ipaddress if that is set, otherwise its FQDN. It
                        // is null when no entity matches.
                        EntityTable assocEntity = dictNB[NETBIOS].Where(m => string.Compare(m.name, NETBIOS, true) == 0).FirstOrDefault();
                        string HostOrIP = (assocEntity == null) ? null : ((string.IsNullOrEmpty(assocEntity.alternative_ipaddress) == false) ? assocEntity.alternative_ipaddress : assocEntity.FQDN);

                        HostIPAddressParam param = new HostIPAddressParam
                        {
                            NETBIOS = NETBIOS,
                            FQDN = HostOrIP,
                            dictNB2IPList = dictNB2IPList
                        };

                        // Each param is queued first and taken straight back out if fewer than 30
                        // tasks are counted as running. Otherwise it stays in dataList for the
                        // drain loop below.
                        lock(HostIPAddressParam.dataList)
                        {
                            HostIPAddressParam.dataList.Add(param);

                            if(HostIPAddressParam.runningTasks < 30)
                            {
                                HostIPAddressParam.dataList.Remove(param);

                                HostIPAddressParam.runningTasks++;

                                ThreadPool.QueueUserWorkItem(HostIPAddressParam.ResolveIPProc, param);
                            }
                        }
                    }
                }

                // The drain loop starts queued params as slots free up. Once the queue is empty it
                // waits in one-second steps until runningTasks reaches zero. Nothing in this
                // method lowers runningTasks, so the loop ends only through the worker procedure.
                while (true)
                {
                    lock (HostIPAddressParam.dataList)
                    {
                        if (HostIPAddressParam.dataList.Count > 0)
                        {
                            if (HostIPAddressParam.runningTasks < 30)
                            {
                                HostIPAddressParam param = HostIPAddressParam.dataList[0];

                                HostIPAddressParam.dataList.Remove(param);

                                HostIPAddressParam.runningTasks++;

                                ThreadPool.QueueUserWorkItem(HostIPAddressParam.ResolveIPProc, param);
                            }
                        }
                        else
                        {
                            if(HostIPAddressParam.runningTasks <= 0)
                            {
                                break;
                            }

                            Thread.Sleep(1000);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                log.ErrorFormat("Failed to resolve host IP addresses. Exception: {0}", ex.ExceptionSimpleToString());
            }

            // If an exception cut the work short, the dictionary is still returned with whatever
            // entries had been filled in by then.
            return dictNB2IPList;
        }

        private static void CombineNBWithSameIPAddress(ref Dictionary<string, List<EntityTable>> dictNB, Dictionary<string, List<string>> dictNB2IPList)
        {
            try
            {
                Dictionary<string, List<string>> dictIP2NBList = new Dictionary<string, List<string>>();

                Dictionary<string, string> mergedInto = new Dictionary<string, string>();

                //Create IP address dictionary
                foreach (string NETBIOS in dictNB.Keys.ToList())
                {
                    if(dictNB2IPList.ContainsKey(NETBIOS))
                    {
                        foreach (string IP in dictNB2IPList[NETBIOS])
                        {
                            List<string> netbiosList;

                            try
                            {
                                // For an IP not seen yet the indexer throws KeyNotFoundException,
                                // and the catch creates and stores a new list for it.
                                netbiosList = dictIP2NBList[IP];
                            }
                            catch
                            {
                                netbiosList = new List<string>();

                                dictIP2NBList[IP] = netbiosList;
                            }

                            // This check stops a name from being added twice when its resolved
                            // list repeats an IP; IndexOf compares exactly, including case.
                            if (netbiosList.IndexOf(NETBIOS) < 0)
                            {
                                //Add it if it doesn't exist
                                netbiosList.Add(NETBIOS);
                            }
                        }
                    }
                }

                //Combine those with same IP address
                foreach (string key in dictIP2NBList.Keys)
                {
                    List<string> netbiosList = dictIP2NBList[key];

                    if (netbiosList.Count > 1)
                    {
                        // The primary is the first name recorded for this IP, which follows the
                        // order of dictNB's keys in the loop above.
                        string primaryNetbios = netbiosList.First();

                        // If an earlier IP group already merged primaryNetbios away, the name it
                        // was merged into is used instead.
                        while (mergedInto.ContainsKey(primaryNetbios))
                            primaryNetbios = mergedInto[primaryNetbios];

                        // This is the same list object that is stored in dictNB, so AddRange
                        // changes the stored entry directly.
                        List<EntityTable> list = dictNB[primaryNetbios];

                        bool updated = false;

                        for (int iNetbios = 1; iNetbios < netbiosList.Count; iNetbios++)
                        {
                            string otherNetbios = netbiosList[iNetbios];

                            // The name may already be gone if another shared IP merged it into a
                            // different primary; that primary is used instead.
                            while (mergedInto.ContainsKey(otherNetbios))
                                otherNetbios = mergedInto[otherNetbios];

                            // After redirection both names can point to the same primary; the
                            // equality check keeps a name from being merged into itself.
                            if (otherNetbios != primaryNetbios && dictNB.ContainsKey(otherNetbios))
                            {
                                list.AddRange(dictNB[otherNetbios]);

                                dictNB.Remove(otherNetbios);

                                mergedInto[otherNetbios] = primaryNetbios;

                                updated = true;
                            }
                        }

                        if (updated)
                        {
                            dictNB[primaryNetbios] = list;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                log.ErrorFormat("Failed to combine hosts with same IP addresses. Exception: {0}", ex.ExceptionSimpleToString());
            }
        }

        /// <summary>
        /// In INTEGRITY mode, creates the work folder INTEGRITY\&lt;timestamp&gt; under the
        /// assembly directory. A preset timestamp is reused, and the generated one has no colons,
        /// so it is a valid folder name. It then records the interactive log path and configures
        /// log4net. Any exception returns false instead of throwing.
        /// </summary>
        private static bool ConfigureLogger()
        {
            try
            {
                if (GlobalVariables.g_option == CLIOption.INTEGRITY)
                {
                    if (string.IsNullOrEmpty(GlobalVariables.g_integrity_timestamp))
                    {
                        GlobalVariables.g_integrity_timestamp = DateTime.Now.ToString("yyyy-MM-ddTHHmmss");
                    }

                    GlobalVariables.g_interity_work_folder = Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "INTEGRITY", GlobalVariables.g_integrity_timestamp);

                    Directory.CreateDirectory(GlobalVariables.g_interity_work_folder);
                }

                // StitchLogs later reads this interactive log before writing its combined report
                // to LogPath.
                GlobalVariables.g_InteractiveLogPath = GlobalVariables.LogPath;

                return new Log4NetWrapper().ConfigureLog4Net(false, GlobalVariables.ImportantLogPath, false, true, false);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the assembly directory when no engine alias is set. Otherwise it returns a UNC
        /// path on this machine. With machine HOST1, alias "ENG2" gives \\HOST1\PelvatraOmega@ENG2,
        /// and alias "host1" gives \\HOST1\PelvatraOmega because the comparison ignores case.
        /// </summary>
        public static string GetOmegaHomePath()
        {
            if (string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
            {
                return Utilities.GetCurrentAssemblyDirectory();
            }
            else if (string.Compare(Environment.MachineName, GlobalVariables.g_EngineAlias, true) != 0)
            {
                // When the engine alias differs from this machine, the path becomes a share on the
                // local machine named "PelvatraOmega@<alias>".
                return string.Format(@"\\{0}\{1}@{2}", Environment.MachineName, "PelvatraOmega", GlobalVariables.g_EngineAlias);
            }
            else
            {
                return string.Format(@"\\{0}\{1}", Environment.MachineName, "PelvatraOmega");
            }
        }

        /// <summary>
        /// Both configuration getters read their files from GetOmegaHomePath, so they follow the
        /// same alias rules.
        /// </summary>
        public static Configuration GetOmegaSvcConfiguration()
        {
            return Utilities.GetExternalConfiguration(Path.Combine(GetOmegaHomePath(), "PelvatraOmegaSvc.exe.config"));
        }

        public static Configuration GetOmegaSvcMainConfiguration()
        {
            return Utilities.GetExternalConfiguration(Path.Combine(GetOmegaHomePath(), "PelvatraOmegaMain.exe.config"));
        }

        /// <summary>
        /// Looks up the local service name, queries that service on this machine, and returns its
        /// startName, the account the service runs under.
        /// </summary>
        static string GetServiceAccount()
        {
            string service_name;
            string service_display_name;

            GetLocalServiceNameString(out service_name, out service_display_name);

            return PelvatraWin32APIHelper.ServiceInstaller.GetServiceInfo(Environment.MachineName, service_name).startName;
        }

        /// <summary>
        /// Writes g_integrity_entities to IntegrityCSVPath with CsvHelper and copies the file into
        /// LOGS under the assembly directory, overwriting any earlier copy. When there are no
        /// entities no file is written, so EmailIntegrity's File.Exists check leaves the CSV out.
        /// Errors are logged, not thrown.
        /// </summary>
        static void ExportCSV()
        {
            try
            {
                if (GlobalVariables.g_integrity_entities.Count <= 0)
                {
                    //Nothing to be exported
                    return;
                }

                using (StreamWriter writer = new StreamWriter(GlobalVariables.IntegrityCSVPath))
                {
                    using (CsvWriter csvWriter = new CsvWriter(writer))
                    {
                        csvWriter.WriteRecords(GlobalVariables.g_integrity_entities);
                    }
                }

                // The copy runs after both using blocks have closed the writers, so the file is
                // complete on disk when it is read.
                File.Copy(GlobalVariables.IntegrityCSVPath, Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "LOGS", Path.GetFileName(GlobalVariables.IntegrityCSVPath)), true);
            }
            catch(Exception ex)
            {
                log.ErrorFormat("(Error) Failed to export CSV. Exception: {0}", ex.ExceptionSimpleToString());
            }
        }

        /// <summary>
        /// Builds the final report in memory: default headers, a summary block, the important-log
        /// lines if there are any, then the whole interactive log. It writes the result to LogPath,
        /// which EmailIntegrity sends as the mail body.
        /// </summary>
        static void StitchLogs(int TestCount)
        {
            try
            {
                List<string> list = MyRollingFileAppenderBase.GetDefaultLogHeaders("Pelvatra Omega Integrity Checking", Assembly.GetEntryAssembly().GetName().Version.ToString(), false).ToList();

                list.Add("");
                list.Add("");

                list.Add("------------------------------ Integrity Check Summary -----------------------------------------");
                list.Add("");

                // The report shows the engine name alone when it matches this machine (ignoring
                // case), and "engine@machine" otherwise.
                if (string.Compare(GlobalVariables.EngineName, Environment.MachineName, true) == 0)
                {
                    list.Add(string.Format("Executed On: {0}", GlobalVariables.EngineName));
                }
                else
                {
                    list.Add(string.Format("Executed On: {0}@{1}", GlobalVariables.EngineName, Environment.MachineName));
                }
                
                list.Add("");

                list.Add(string.Format("User Name: {0}", Environment.UserDomainName + @"\" + Environment.UserName));
                list.Add("");

                list.Add(string.Format("Start Time: {0}", GlobalVariables.g_StartTime.ToString("ddd, dd MMM yyyy HH:mm:ss")));
                list.Add("");

                DateTime now = DateTime.Now;
                list.Add(string.Format("End Time: {0}", now.ToString("ddd, dd MMM yyyy HH:mm:ss")));
                list.Add("");

                // The elapsed time is shown as days.hours:minutes:seconds; 1 day, 2 h, 3 min, 4 s
                // appears as "01.02:03:04".
                list.Add(string.Format("Elapsed Time: {0}", now.Subtract(GlobalVariables.g_StartTime).ToString(@"dd\.hh\:mm\:ss")));
                list.Add("");

                list.Add(string.Format("Relators: {0}", (GlobalVariables.g_include_test_relator == true) ? "Both Production and Test Mode" : "Production Only"));
                list.Add("");

                list.Add(string.Format("Result Location: {0}", GlobalVariables.g_interity_work_folder));
                list.Add("");

                list.Add(string.Format("Test Cases: {0:n0}", TestCount));
                list.Add("");

                // Severities are matched exactly and case-sensitively, so any other severity value
                // is left out of both counts and of the issue total.
                int WarningCount = GlobalVariables.g_integrity_entities.Where(m => m.Severity == "Warning").Count();
                int ErrorCount = GlobalVariables.g_integrity_entities.Where(m => m.Severity == "Error").Count();

                list.Add(string.Format("Found Issues: {0:n0}", WarningCount + ErrorCount));
                list.Add("");

                list.Add(string.Format("Errors: {0:n0}", ErrorCount));
                list.Add("");

                list.Add(string.Format("Warnings: {0:n0}", WarningCount));
                list.Add("");

                list.Add("");

                string [] lines;

                // If the important log is missing or cannot be read, the Warning And Errors
                // section is simply left out.
                try
                {
                    lines = File.ReadAllLines(GlobalVariables.ImportantLogPath);
                }
                catch
                {
                    lines = null;
                }

                if (lines != null && lines.Length > 0)
                {
                    list.Add("------------------------------------- Warning And Errors ---------------------------------------------");
                    list.Add("");

                    // Each line gets two newlines appended, and WriteAllLines adds one more, so
                    // entries in this section are separated by blank lines.
                    list.AddRange(lines.Select(m => m + Environment.NewLine + Environment.NewLine).ToArray());

                    list.Add("");
                    list.Add("");
                }

                list.Add("-------------------------------------- Integrity Check Log ----------------------------------------------");
                list.Add("");

                // This read has no local catch. If the interactive log cannot be read, the outer
                // catch logs the error and LogPath is not written.
                list.AddRange(File.ReadAllLines(GlobalVariables.g_InteractiveLogPath));

                File.WriteAllLines(GlobalVariables.LogPath, list);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("(Error) Failed to prepare Integrity Checking Log. Exception: {0}", ex.ExceptionSimpleToString());
            }
        }
        
        /// <summary>
        /// Chooses recipients: the default urgent address when g_email_default is set, in which
        /// case any additional address is ignored. Otherwise it uses the urgent address plus
        /// g_additional_email, but only when an additional address is given. Unless g_no_cli_email
        /// is set, a fixed CLI address is appended with a comma separator. The body is the stitched
        /// log, so StitchLogs must run first; there is no catch here, and a read failure propagates
        /// to the caller.
        /// </summary>
        static void EmailIntegrity()
        {
            string mail_to = string.Empty;

            if (GlobalVariables.g_email_default)
            {
                mail_to = PelvatraUrgentMessage.GlobalVariables.MailConfig.UrgentEmailAddress;
            }
            else if (string.IsNullOrEmpty(GlobalVariables.g_additional_email) == false)
            {
                if (string.IsNullOrEmpty(PelvatraUrgentMessage.GlobalVariables.MailConfig.UrgentEmailAddress) == true)
                {
                    mail_to = GlobalVariables.g_additional_email;
                }
                else
                {
                    mail_to = PelvatraUrgentMessage.GlobalVariables.MailConfig.UrgentEmailAddress + "," + GlobalVariables.g_additional_email;
                }
            }

            if (GlobalVariables.g_no_cli_email==false)
            {
                if(string.IsNullOrEmpty(mail_to) == false)
                {
                    mail_to = mail_to + ",";
                }

                mail_to = mail_to + "CLI@vendor.example";
            }

            string mail_subject = "Pelvatra Omega Integrity Check";

            using (var context = PelvatraOmega_COPIA.GetDbContext(null))
            {
                // The first license row, if there is one, adds its company name to the subject;
                // the null-conditional covers an empty table.
                var license = context.omegalicenses.FirstOrDefault();

                if (string.IsNullOrEmpty(license?.company) == false)
                {
                    mail_subject = mail_subject + " (" + license.company + ")";
                }
            }

            string mail_body = File.ReadAllText(GlobalVariables.LogPath);

            // The attachments are the zip files in the integrity work folder, so that folder must
            // already exist, as created by ConfigureLogger in INTEGRITY mode.
            List<string> list = Directory.GetFiles(GlobalVariables.g_interity_work_folder, "*.zip").ToList();

            if(File.Exists(GlobalVariables.IntegrityCSVPath))
            {
                // Inserting at index 0 puts the CSV ahead of the zip files in the attachment list.
                list.Insert(0, GlobalVariables.IntegrityCSVPath);
            }

            // Maps each attachment's full path to its bare file name, which is passed to the mail
            // call.
            Dictionary<string, string> attachmentNames = new Dictionary<string, string>();

            list.ForEach(m =>
            {
                attachmentNames[m] = Path.GetFileName(m);
            });

            // On failure the call returns false and fills mail_error, which is logged. On success
            // the recipient list is logged.
            if (!PelvatraUrgentMessage.GlobalVariables.DoSystemAlert(0, mail_subject, mail_body, mail_to, out string mail_error, list.ToArray(), null, null, attachmentNames))
            {
                log.ErrorFormat("Failed to send out test results by email. Error: {0}", mail_error);
            }
            else
            {
                log.InfoFormat("Successfully Sent Out Test Results: {0}", mail_to);
            }
        }
    }
}
