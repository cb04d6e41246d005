/*
 * Gathers recent warning-and-error logs from remote agent and forwarder shares into zip archives
 * in the work folder. It also finds groups of redundant server records in the Atlas database,
 * which it reports, can merge and can export to CSV. Each zip method logs a test case through the
 * shared ref counter and builds a UNC share path from database settings. The Offload method hands
 * each agent's directory to ZipOneWarningAndErros; the forwarder methods compress one text file
 * themselves. HandleRedundant takes its groups from the /nodes argument or from GetRedudantWindows
 * or GetRedudantUnix, which key entities by an upper-cased NETBIOS, address or name and keep only
 * groups with two or more members.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Net.Http;

using log4net;
using log4net.Config;


using PelvatraCommon;
using nsoftware.IPWorksZip;

using PelvatraOmega_DATA;
using PelvatraOmega_DATA.Models;
using PelvatraOmega_DAL;

using PelvatraAtlas_DATA;
using PelvatraAtlas_DATA.Models;
using PelvatraAtlas_DAL;

using AAM_DATA;
using AAM_DATA.Models;
using AAM_DAL;

using CsvHelper;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// For each row in omegaagents, derives the agent's share and asks ZipOneWarningAndErros
        /// for &lt;agent name&gt;.Offload.Warning_And_Errors.zip in the work folder. A failure for
        /// one agent is logged and the loop goes on, while a failure outside the per-agent try ends
        /// the method with a fatal log.
        /// </summary>
        private static void ZipOffloadWarningAndErros(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Retrieve Latest Warning And Errors of Offload Generators");

            try
            {
                using (PelvatraOmega_DataContext context = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext())
                {
                    // ToList reads all agents up front, so the loop body works from an in-memory
                    // list.
                    foreach (OmegaAgentTable agent in context.omegaagents.ToList())
                    {
                        string argentDir;
                        // The host falls back to the agent name when NETBIOS is null or empty;
                        // this host is also compared with the name below to pick the default
                        // share.
                        string NETBIOS = string.IsNullOrEmpty(agent.NETBIOS) ? agent.name : agent.NETBIOS;                        

                        if (!string.IsNullOrEmpty(agent.home_path))
                        {
                            // When home_path is set, GetUNCPath derives the share from it on the
                            // NETBIOS host, and the default share naming below is not used.
                            argentDir = PelvatraCommon.Utilities.GetUNCPath(NETBIOS, agent.home_path, true);
                        }
                        else
                        {
                            // The share is PelvatraOmega when host and agent name match, else
                            // PelvatraOmega@<agent name> on the NETBIOS host. For example, NETBIOS
                            // "HOST1" with name "agentA" gives \\HOST1\PelvatraOmega@agentA.
                            if (NETBIOS == agent.name)
                            {
                                argentDir = $"\\\\{NETBIOS}\\PelvatraOmega";
                            }
                            else
                            {
                                argentDir = $"\\\\{NETBIOS}\\PelvatraOmega@{agent.name}";
                            }
                        }


                        try
                        {
                            // The archive is named by agent name, not host, so two agents on one
                            // host give separate archives. A false result is logged as Failed
                            // rather than raised.
                            bool zipSucc = ZipOneWarningAndErros(Path.Combine(GlobalVariables.g_interity_work_folder, $"{agent.name}.Offload.Warning_And_Errors.zip"), argentDir, false);
                            log.InfoFormat("{0} - {1}", agent.name, zipSucc ? "Successful" : "Failed");
                        }
                        catch
                        {
                            // Any exception from the zip call, whatever its cause, is logged as
                            // Access Denied with the share path, and the next agent is processed.
                            log.WarnFormat("(Warning) {0} - Access Denied ({1})", agent.name, argentDir);
                            continue;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions raised outside the per-agent try, such as from the context, the agent
                // query or GetUNCPath, stop the whole loop and land here.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }


        }

        /// <summary>
        /// Reads Forwarder from the MAIL_CONFIG row and, when it is set, zips
        /// Email_Warning_And_Errors.txt from the forwarder's alert share into &lt;domain or
        /// node&gt;.EmailForwarder.Warning_And_Errors.zip in the work folder.
        /// </summary>
        private static void ZipEmailForwarderWarningAndErros(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Retrieve Latest Warning And Errors of Email Forwarder");

            try
            {
                string? forwarder;

                using (AAM_DataContext context = AAM_COPIA.GetDbContext())
                {
                    ConfigTable? config = AAM_COPIA.Get<ConfigTable>(m => m.key_name == "MAIL_CONFIG", false);
                    // forwarder stays null when no MAIL_CONFIG row exists; otherwise key_value is
                    // parsed as XML into MailConfig and its Forwarder is taken.
                    forwarder = config == null ? default(string) : PelvatraCommon.Utilities.XmlDeserializeFromString<AAMCommon.MailConfig>(config.key_value).Forwarder;
                }


                // A missing row and an empty Forwarder value both end here, with no archive
                // written.
                if ( string.IsNullOrEmpty( forwarder ) )
                {
                    log.Info("Email Forwarder is NOT used");
                }
                else
                {
                    // The forwarder reads as "<domain>@<node>", split at the first '@'. For
                    // example, "inst@srv01" gives \\srv01\PelvatraAlertMechanism@inst, and "srv01"
                    // gives \\srv01\PelvatraAlertMechanism.
                    int index = forwarder.IndexOf('@');
                    string node;
                    string domain;
                    // With a leading '@', as in "@srv01", index is 0 and domain is empty, so the
                    // path takes the same form as for a plain "srv01".
                    if ( index >= 0 )
                    {
                        node = forwarder.Substring(index+1);
                        domain = forwarder.Substring(0, index);
                    }
                    else
                    {
                        node = forwarder;
                        domain = string.Empty;
                    }

                    string argentDir;
                    if ( string.IsNullOrEmpty( domain ) )
                    {
                        argentDir = $"\\\\{node}\\PelvatraAlertMechanism";
                    }
                    else
                    {
                        argentDir = $"\\\\{node}\\PelvatraAlertMechanism@{domain}";
                    }
                    

                    // Directory.Exists returns false both for a missing share and for one that
                    // cannot be reached or read, so either case is logged as Access Denied.
                    if ( Directory.Exists( argentDir ) )
                    {
                        string path = Path.Combine(argentDir, "LOGS\\Warning_And_Errors\\Email_Warning_And_Errors.txt");

                        if ( ! File.Exists(path) )
                        {
                            log.InfoFormat( "{0} - No Warning and Errors", forwarder );
                            // Returning here only skips the archive, since nothing else in the
                            // method follows.
                            return;
                        }

                        // The name uses the domain part when there is one, else the node:
                        // "inst@srv01" gives inst.EmailForwarder.Warning_And_Errors.zip, and
                        // "srv01" gives srv01.EmailForwarder.Warning_And_Errors.zip.
                        string zipfile = Path.Combine(GlobalVariables.g_interity_work_folder, $"{( string.IsNullOrEmpty(domain) ? node : domain )}.EmailForwarder.Warning_And_Errors.zip" );
                        using (Zip zip = new Zip())
                        {
                            zip.RuntimeLicense = "YOUR_IPWORKS_ZIP_RUNTIME_LICENSE";
                            zip.ArchiveFile = zipfile;

                            ZIPFile file = new ZIPFile();
                            // DecompressedName is the source file on the share; CompressedName
                            // stores only the file name, so the archive holds a single entry
                            // without the LOGS folder path.
                            file.DecompressedName = path;
                            file.CompressedName = Path.GetFileName(path);
                            zip.Files.Add(file);

                            // Compress writes ArchiveFile; an exception from it reaches the outer
                            // catch and is logged as fatal, so Successful is not logged.
                            zip.Compress();
                        }
                        log.InfoFormat( "{0} - Successful", forwarder );
                    }
                    else
                    {
                        log.WarnFormat("(Warning) {0} - Access Denied ({1})", forwarder, argentDir);
                    }
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }            
        }

        /// <summary>
        /// Follows the same steps as the email method, but reads GSM_CONFIG into GSMConfig, looks
        /// for SMS_Warning_And_Errors.txt and writes &lt;domain or
        /// node&gt;.SMSForwarder.Warning_And_Errors.zip.
        /// </summary>
        private static void ZipSMSForwarderWarningAndErros(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Retrieve Latest Warning And Errors of SMS Forwarder");

            try
            {
                string? forwarder;

                using (AAM_DataContext context = AAM_COPIA.GetDbContext())
                {
                    ConfigTable? config = AAM_COPIA.Get<ConfigTable>(m => m.key_name == "GSM_CONFIG", false);
                    forwarder = config == null ? default(string) : PelvatraCommon.Utilities.XmlDeserializeFromString<AAMCommon.GSMConfig>(config.key_value).Forwarder;
                }

                if ( string.IsNullOrEmpty( forwarder ) )
                {
                    log.Info("SMS Forwarder is NOT used");
                }
                else
                {
                    // As above, "inst@srv01" gives node srv01 and domain inst, so the share is
                    // \\srv01\PelvatraAlertMechanism@inst.
                    int index = forwarder.IndexOf('@');
                    string node;
                    string domain;
                    if ( index >= 0 )
                    {
                        node = forwarder.Substring(index+1);
                        domain = forwarder.Substring(0, index);
                    }
                    else
                    {
                        node = forwarder;
                        domain = string.Empty;
                    }

                    string argentDir;
                    if ( string.IsNullOrEmpty( domain ) )
                    {
                        argentDir = $"\\\\{node}\\PelvatraAlertMechanism";
                    }
                    else
                    {
                        argentDir = $"\\\\{node}\\PelvatraAlertMechanism@{domain}";
                    }
                    

                    // A share that is missing or unreadable gives false here and is logged as
                    // Access Denied.
                    if ( Directory.Exists( argentDir ) )
                    {
                        string path = Path.Combine(argentDir, "LOGS\\Warning_And_Errors\\SMS_Warning_And_Errors.txt");

                        if ( ! File.Exists(path) )
                        {
                            log.InfoFormat( "{0} - No Warning and Errors", forwarder );
                            return;
                        }

                        // The archive is named after the domain when present, else the node, as in
                        // the email method.
                        string zipfile = Path.Combine(GlobalVariables.g_interity_work_folder, $"{( string.IsNullOrEmpty(domain) ? node : domain )}.SMSForwarder.Warning_And_Errors.zip" );
                        using (Zip zip = new Zip())
                        {
                            zip.RuntimeLicense = "YOUR_IPWORKS_ZIP_RUNTIME_LICENSE";
                            zip.ArchiveFile = zipfile;

                            ZIPFile file = new ZIPFile();
                            file.DecompressedName = path;
                            file.CompressedName = Path.GetFileName(path);
                            zip.Files.Add(file);

                            zip.Compress();
                        }
                        log.InfoFormat( "{0} - Successful", forwarder );
                    }
                    else
                    {
                        log.WarnFormat("(Warning) {0} - Access Denied ({1})", forwarder, argentDir);
                    }
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }            
        }

 

        /// <summary>
        /// Builds the redundant groups, logs them, and adds each group to g_RedundantItems when a
        /// CSV path is set. It calls Merge for each group only when g_CMDBX_Redundant_Merge is
        /// non-null, then writes the CSV. Early returns write no CSV, and any exception is logged
        /// once and not rethrown.
        /// </summary>
        private static void HandleRedundant()
        {
            try
            {
                Dictionary<string, List<EntityTable>>? servers = null;

                using (PelvatraAtlas_DataContext context = PelvatraAtlas_COPIA.GetDbContext())
                {
                    #region For DEMO Merge
                    // A non-empty g_nodes list replaces database discovery: the named entities
                    // form one group, whose first node must be a Windows or Unix server.
                    if (GlobalVariables.g_nodes?.Length > 0)
                    {
                        // Entities are picked by name membership in g_nodes; the lookup that
                        // follows compares against the first node without regard to case.
                        List<EntityTable> entities = context.entitys.Where(m => GlobalVariables.g_nodes.ToList().Contains(m.name)).ToList();

                        bool found = false;
                        EntityTable? matched = entities.Where(m => string.Compare(m.name, GlobalVariables.g_nodes.First(), true) == 0).FirstOrDefault();

                        if (matched != null)
                        {
                            // The entity's name is set to the argument's spelling, and the key
                            // below is then taken from this name.
                            matched.name = GlobalVariables.g_nodes.First();
                            // Moving the match to index 0 makes it the entity the group key is
                            // taken from. The node type set here drives the Windows or LINUX/Unix
                            // wording in the logs.
                            if (matched is WindowServerTable)
                            {
                                entities.Remove(matched);
                                entities.Insert(0, matched);
                                GlobalVariables.g_node_type = NODE_TYPES.WINDOWS;
                                found = true;
                            }
                            else if (matched is UnixServerTable)
                            {
                                entities.Remove(matched);
                                entities.Insert(0, matched);
                                GlobalVariables.g_node_type = NODE_TYPES.UNIX;
                                found = true;
                            }
                        }

                        // Only the first node is checked; if it is absent, or is neither server
                        // type, nothing is grouped even when other nodes match.
                        if (!found)
                        {
                            log.WarnFormat("There are no Windows or LINUX/Unix machines specified in argument /nodes:{0}", GlobalVariables.g_nodes_arg);
                            return;
                        }

                        servers = new Dictionary<string, List<EntityTable>>();
                        string key = entities.First().name;
                        servers[key] = entities;
                    }
                    #endregion
                    else
                    {
                        // Without g_nodes, g_node_type picks the discovery method, and any other
                        // type ends the method.
                        switch (GlobalVariables.g_node_type)
                        {
                            case NODE_TYPES.WINDOWS:
                                {
                                    #region CMDB-X
                                    servers = GetRedudantWindows(context);
                                    // No groups means an early return, so the CSV is not written.
                                    if (servers.Count <= 0)
                                    {
                                        log.Info("*** Found no redundant Windows machines ***");
                                        return;
                                    }
                                    #endregion
                                    break;
                                }

                            case NODE_TYPES.UNIX:
                                {
                                    #region CMDB-X
                                    servers = GetRedudantUnix(context);
                                    if (servers.Count <= 0)
                                    {
                                        log.Info("*** Found no redundant LINUX/Unix machines ***");
                                        return;
                                    }
                                    #endregion
                                    break;
                                }

                            default:
                                log.Info("Only Windows or LINUX/Unix machines are supported");
                                return;
                        }
                    }

                    if (servers == null || servers.Count <= 0)
                    {
                        return;
                    }


                    #region Common for both CMDB-X and manually.
                    // Keys are sorted with the default string comparer, so groups are logged,
                    // exported and merged in key order.
                    var keys = servers.Keys.ToList();

                    keys.Sort();
                    log.Info(" ");

                    // A null merge setting means report only; otherwise each group is also passed
                    // to Merge below.
                    if (GlobalVariables.g_CMDBX_Redundant_Merge == null)
                    {
                        if (keys.Count == 1)
                        {
                            // A single group is logged on one line without numbering.
                            string key = keys.First();
                            List<string> names = servers[key].Select(m => m.name).ToList();
                            names.Sort();

                            if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                            {
                                // Redudant holds the sorted names joined by commas, for example
                                // "WEB01,web01-old".
                                GlobalVariables.g_RedundantItems.Add(new RedundantItem() { Name = key, Redudant = string.Join(",", names) });
                            }

                            log.InfoFormat($"Found redundant machine set: {key} - {string.Join(",", names)}");
                        }
                        else
                        {
                            // The n0 format adds group separators, so 1234 groups show as "1,234"
                            // in an English culture.
                            log.InfoFormat($"Found {keys.Count:n0} redundant {(GlobalVariables.g_node_type == NODE_TYPES.WINDOWS ? "Windows" : "LINUX/Unix")} machine sets. They are listed as follows:");
                            int index = 1;

                            foreach (string key in keys)
                            {
                                List<string> names = servers[key].Select(m => m.name).ToList();
                                names.Sort();

                                if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                                {
                                    GlobalVariables.g_RedundantItems.Add(new RedundantItem() { Name = key, Redudant = string.Join(",", names) });
                                }

                                log.InfoFormat($"{index++}. {key} - {string.Join(",", names)}");
                            }
                        }
                    }
                    else
                    {
                        if (keys.Count == 1)
                        {
                            log.InfoFormat($"Found one redundant {(GlobalVariables.g_node_type == NODE_TYPES.WINDOWS ? "Windows" : "LINUX/Unix")} machine set");
                        }
                        else
                        {
                            log.InfoFormat($"Found {keys.Count:n0} redundant {(GlobalVariables.g_node_type == NODE_TYPES.WINDOWS ? "Windows" : "LINUX/Unix")} machine sets");
                        }

                        int index = 1;

                        foreach (string key in keys)
                        {
                            // dups keeps the group's own order with the primary entity first,
                            // while names is a sorted copy used only for display and the CSV.
                            List<EntityTable> dups = servers[key];
                            List<string> names = dups.Select(m => m.name).ToList();
                            names.Sort();

                            if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                            {
                                GlobalVariables.g_RedundantItems.Add(new RedundantItem() { Name = key, Redudant = string.Join(",", names) });
                            }

                            log.Info(" ");
                            log.InfoFormat($"{index++}. {key} - {string.Join(",", names)}");
                            log.Info("\r\n=====================================================================\r\n");
                            // Merge runs with the same open context, once per group in sorted key
                            // order.
                            Merge(context, dups);
                        }
                    }
                    #endregion
                }

                // The CSV is written after the context is disposed and holds whatever
                // g_RedundantItems contains at this point. StreamWriter creates the file or
                // overwrites an existing one.
                if (!string.IsNullOrEmpty(GlobalVariables.g_csv))
                {
                    using (StreamWriter sw = new StreamWriter(GlobalVariables.g_csv))
                    {
                        using (CsvWriter writer = new CsvWriter(sw))
                        {
                            // CsvHelper writes a header row from RedundantItem's properties, then
                            // one row per item.
                            writer.WriteRecords(GlobalVariables.g_RedundantItems);
                        }
                    }
                    log.InfoFormat($"\r\nSuccessfully exported redundant information to file: {GlobalVariables.g_csv}");
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from Merge or the CSV write, is logged here and the
                // method ends.
                log.Error($"Failed to Process redundant machines. Exception: {e.ExceptionSimpleToString()}");
            }
        }

        /// <summary>
        /// Groups Windows server rows by upper-cased NETBIOS, falling back to the name. When
        /// g_CMDBX_Redundant_Include_IP is set it also adds IP device rows. Only groups of two or
        /// more are returned, still keyed by that upper-cased value.
        /// </summary>
        private static Dictionary<string, List<EntityTable>> GetRedudantWindows(PelvatraAtlas_DataContext context)
        {
            //Key - NETBIOS in upper case
            Dictionary<string, List<EntityTable>> windows = new Dictionary<string, List<EntityTable>>();
            foreach (WindowServerTable ws in context.entitys.OfType<WindowServerTable>().ToList())
            {
                // Example: a server with NETBIOS "Web01" and one with no NETBIOS named "web01"
                // both get the key "WEB01" and share a list.
                string key = (string.IsNullOrEmpty(ws.NETBIOS) ? ws.name : ws.NETBIOS).ToUpper();
                List<EntityTable>? SameNetBios;

                try
                {
                    // The indexer throws KeyNotFoundException for a new key, and the catch then
                    // creates and stores an empty list.
                    SameNetBios = windows[key];
                }
                catch
                {
                    SameNetBios = new List<EntityTable>();
                    windows[key] = SameNetBios;
                }

                SameNetBios.Add(ws);
            }

            foreach (string NETBIOS in windows.Keys.ToList())
            {
                List<EntityTable> SameNetBios = windows[NETBIOS];
                // The server whose name equals the key, ignoring case, moves to the front and so
                // heads the group. At this point the lists hold only Windows servers.
                EntityTable? matched = SameNetBios.Where(m => string.Compare(m.name, NETBIOS, true) == 0).FirstOrDefault();

                if (matched != null && matched is WindowServerTable)
                {
                    SameNetBios.Remove(matched);
                    SameNetBios.Insert(0, matched);
                }
            }


            if (GlobalVariables.g_CMDBX_Redundant_Include_IP)
            {
                // Only devices with an empty alternative_ipaddress are taken, so the key below is
                // always the device name in upper case.
                foreach (IpDeviceTable ipDeivce in context.entitys.OfType<IpDeviceTable>().Where(m => string.IsNullOrEmpty(m.alternative_ipaddress)).ToList())
                {
                    string key = (string.IsNullOrEmpty(ipDeivce.alternative_ipaddress) ? ipDeivce.name : ipDeivce.alternative_ipaddress).ToUpper();

                    try
                    {
                        IPAddress addr = IPAddress.Parse(key);
                    }
                    catch
                    {
                        List<EntityTable>? SameNetBios;

                        try
                        {
                            SameNetBios = windows[key];
                        }
                        catch
                        {
                            SameNetBios = new List<EntityTable>();
                            windows[key] = SameNetBios;
                        }

                        SameNetBios.Add(ipDeivce);
                    }
                }


                // Both helpers take windows by ref. ipMap is then looked up with the keys of
                // windows, giving a list of address strings for each key.
                Dictionary<string, List<string>> ipMap = ResolveHostIPList(ref windows);
                CombineNBWithSameIPAddress(ref windows, ipMap);


                // For each key with an ipMap entry, IP devices whose name or alternative_ipaddress
                // appears in that list are appended to the group.
                foreach (string key in windows.Keys.ToList())
                {
                    if (ipMap.ContainsKey(key))
                    {
                        List<string> ipAddressList = ipMap[key];
                        List<IpDeviceTable> SameIPAddresses = context.entitys.OfType<IpDeviceTable>().Where(m => ipAddressList.Contains(m.name) || ipAddressList.Contains(m.alternative_ipaddress)).ToList();
                        windows[key].AddRange(SameIPAddresses);
                    }
                }
            }


            // ToList copies the keys, so removing entries inside the loop does not break
            // enumeration. Groups of one are dropped and not reported.
            foreach (string key in windows.Keys.ToList())
            {
                if (windows[key].Count <= 1)
                {
                    windows.Remove(key);
                }
            }

            return windows;
        }

        /// <summary>
        /// Groups Unix servers and VMware VM objects by upper-cased alternative_ipaddress, falling
        /// back to the name, and optionally adds IP devices as in the Windows method. Groups of two
        /// or more are returned, keyed by the first entity's name.
        /// </summary>
        private static Dictionary<string, List<EntityTable>> GetRedudantUnix(PelvatraAtlas_DataContext context)
        {
            //Key - IP or NAME in upper case
            Dictionary<string, List<EntityTable>> linuxes = new Dictionary<string, List<EntityTable>>();
            foreach (UnixServerTable unix in context.entitys.OfType<UnixServerTable>().ToList())
            {

                string key = (string.IsNullOrEmpty(unix.alternative_ipaddress) ? unix.name : unix.alternative_ipaddress).ToUpper();
                List<EntityTable>? SameIPorName;

                try
                {
                    SameIPorName = linuxes[key];
                }
                catch
                {
                    SameIPorName = new List<EntityTable>();
                    linuxes[key] = SameIPorName;
                }

                SameIPorName.Add(unix);
            }

            // Only VMware objects whose type equals et_vm are added; they follow the Unix servers
            // in each list.
            foreach (VMwareObjectTable vm in context.entitys.OfType<VMwareObjectTable>().Where(m => m.type == (short)PelvatraAtlasCommon.VMwareObjectType.et_vm).ToList())
            {
                string key = (string.IsNullOrEmpty(vm.alternative_ipaddress) ? vm.name : vm.alternative_ipaddress).ToUpper();
                List<EntityTable>? SameIPorName;

                try
                {
                    SameIPorName = linuxes[key];
                }
                catch
                {
                    SameIPorName = new List<EntityTable>();
                    linuxes[key] = SameIPorName;
                }

                SameIPorName.Add(vm);
            }



            if (GlobalVariables.g_CMDBX_Redundant_Include_IP)
            {
                // As in the Windows method, only devices with no alternative address are taken,
                // and those whose name parses as an IP address are skipped.
                foreach (IpDeviceTable ipDeivce in context.entitys.OfType<IpDeviceTable>().Where(m => string.IsNullOrEmpty(m.alternative_ipaddress)).ToList())
                {
                    string key = (string.IsNullOrEmpty(ipDeivce.alternative_ipaddress) ? ipDeivce.name : ipDeivce.alternative_ipaddress).ToUpper();

                    try
                    {
                        IPAddress addr = IPAddress.Parse(key);
                    }
                    catch
                    {
                        List<EntityTable>? SameIPorName;

                        try
                        {
                            SameIPorName = linuxes[key];
                        }
                        catch
                        {
                            SameIPorName = new List<EntityTable>();
                            linuxes[key] = SameIPorName;
                        }

                        SameIPorName.Add(ipDeivce);
                    }
                }


                Dictionary<string, List<string>> ipMap = ResolveHostIPList(ref linuxes);
                CombineNBWithSameIPAddress(ref linuxes, ipMap);


                foreach (string key in linuxes.Keys.ToList())
                {
                    if (ipMap.ContainsKey(key))
                    {
                        List<string> ipAddressList = ipMap[key];
                        List<IpDeviceTable> SameIPAddresses = context.entitys.OfType<IpDeviceTable>().Where(m => ipAddressList.Contains(m.name) || ipAddressList.Contains(m.alternative_ipaddress)).ToList();
                        linuxes[key].AddRange(SameIPAddresses);
                    }
                }
            }

            // The result is keyed by the first entity's name in its stored case rather than by the
            // address key. If two groups begin with entities of the same name, the later one
            // replaces the earlier.
            Dictionary<string, List<EntityTable>> ret = new Dictionary<string, List<EntityTable>>();
            foreach (string key in linuxes.Keys.ToList())
            {
                List<EntityTable> entities = linuxes[key];

                if (entities.Count <= 1)
                {
                    linuxes.Remove(key);
                }
                else
                {
                    ret[entities.First().name] = entities;
                }
            }

            return ret;
        }
    }
}
