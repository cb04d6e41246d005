/*
 * Uninstalls the local Omega engine and supplies helpers for the setup core: per-alias HOME_PATH
 * registry values, removal of Offload Generator agents, checksum dispatch over rule tables, and
 * seeding of the user table. UninstallOmega drives the sequence and calls UninstallOmegaAgent for
 * each local agent once no motor row is left. All of these methods share state through
 * GlobalVariables: the engine type, install and database paths, the progress callback, and the
 * g_PostUninstallFolders list. Folders that cannot be deleted right away are added to that list
 * instead of failing the uninstall. Most failures in sub-steps are logged or swallowed so that
 * later steps still run.
 */
using System.Data.Entity;
using System.Security.Cryptography;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using log4net.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using PelvatraCommon;
using PelvatraDbAudit;
using PelvatraEngineCache;
using PelvatraOmega_DAL;
using PelvatraOmega_DATA;
using PelvatraOmega_DATA.Models;
using PelvatraOmegaCommon;
using PelvatraOmegaCore;
using PelvatraOmegaDataLink;
using PelvatraGSO_DATA;
using PelvatraGSO_DATA.Models;
using PelvatraSetupCommon;
using PelvatraGSO_DAL;
using PelvatraOmegaRTInfo;
using PelvatraPrerequisiteXml;
using PelvatraWin32APIHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime;
using AAMCommon;
using PelvatraAtlas_DAL;
using PelvatraGSOHelper;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        #region private Methods

        /// <summary>
        /// Adds or removes the per-alias HOME_PATH value under
        /// HKLM\Software\Pelvatra\&lt;regHiveKey&gt; on the given machine through the remote
        /// registry. Returns false only when an exception escapes; missing keys during removal
        /// count as success.
        /// </summary>
        private static bool PrepareProductRegHive(string machine, string alias, string regHiveKey, string InstallPath, bool bRemove)
        {
            // The whole body sits in one try, so any exception, including a failed remote registry
            // connection from OpenRemoteBaseKey, is logged as fatal and turned into false.
            try
            {
                // example HKEY_LOCAL_MACHINE\Software\Pelvatra
                using (RegistryKey nKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, machine, RegistryView.Default))
                {
                    // Removal path: both keys are opened writable inside using blocks, so the
                    // early returns below still dispose them.
                    if (bRemove)
                    {
                        using (RegistryKey pKey = nKey.OpenSubKey("Software\\Pelvatra", true))
                        {
                            // A machine without the Software\Pelvatra key has nothing to remove,
                            // so this counts as success.
                            if (pKey == null)
                                return true;
                            // The flag is set inside the inner using block and read after it, so
                            // the product subkey handle is already disposed when the parent
                            // deletes that subkey.
                            bool bRemoveSysHive;
                            using (RegistryKey key = pKey.OpenSubKey(regHiveKey, true))
                            {
                                if (key == null)
                                    return true;
                                string[] valueNames = key.GetValueNames();
                                // Value name rule shared with the add branch: alias "prod" gives
                                // "HOME_PATH@PROD", and a null or empty alias gives plain
                                // "HOME_PATH".
                                string aliasName = "HOME_PATH";
                                if (!string.IsNullOrEmpty(alias))
                                    aliasName += "@" + alias.ToUpper();
                                // Passing false means a value that is already absent is not an
                                // error, so repeated removal is harmless.
                                key.DeleteValue(aliasName, false);
                                // The subkey is dropped only when no value starting with
                                // "HOME_PATH" (case-sensitive) remains. For example, with
                                // HOME_PATH and HOME_PATH@PROD present, removing alias "prod"
                                // leaves HOME_PATH, so the key stays for the default install.
                                bRemoveSysHive = key.GetValueNames().Where(m => m.StartsWith("HOME_PATH")).Count() <= 0;
                            }
                            if (bRemoveSysHive)
                            {
                                // Failure to delete the emptied subkey is only a warning; the
                                // method still returns true because the alias value itself is
                                // gone.
                                try
                                {
                                    pKey.DeleteSubKey(regHiveKey, false);
                                }
                                catch (Exception e)
                                {
                                    log.WarnFormat("Could not remove regitry: SOFTWARE\\Pelvatra\\{0} ({1})", regHiveKey, e.ExceptionToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        // Add path: each missing key is created, so a first install builds the
                        // whole Software\Pelvatra\<regHiveKey> chain. The keys are disposed
                        // explicitly once the value is written.
                        RegistryKey pKey = nKey.OpenSubKey("Software\\Pelvatra", true);
                        if (pKey == null)
                            pKey = nKey.CreateSubKey("Software\\Pelvatra");
                        RegistryKey key = pKey.OpenSubKey(regHiveKey, true);
                        if (key == null)
                            key = pKey.CreateSubKey(regHiveKey);

                        // SetValue overwrites an existing value. Because the alias is uppercased,
                        // aliases that differ only in case share one value.
                        if (string.IsNullOrEmpty(alias))
                            key.SetValue("HOME_PATH", InstallPath);
                        else
                            key.SetValue("HOME_PATH@" + alias.ToUpper(), InstallPath);

                        key.Dispose();
                        pKey.Dispose();
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Removes one Offload Generator agent: its Windows service on the agent's machine, then
        /// its home folder. Returns true once the service uninstall has not thrown, even if the
        /// folder has only been queued for later deletion. Returns false on any other exception,
        /// and the caller then keeps the agent's table row.
        /// </summary>
        private static bool UninstallOmegaAgent(OmegaAgentTable engine)
        {
            try
            {
                // The target machine is the NETBIOS name, falling back to the engine name when
                // NETBIOS is empty.
                var NETBIOSNAME = engine.NETBIOS;
                string instance = string.Empty;
                if (string.IsNullOrEmpty(NETBIOSNAME))
                    NETBIOSNAME = engine.name;
                // The instance is set only when a NETBIOS name exists and differs from the engine
                // name, ignoring case. NETBIOS "HOSTA" with name "HostA" gives no instance; name
                // "HostA_2" gives instance "HostA_2". Both service-name helpers receive it.
                if (!string.IsNullOrEmpty(engine.NETBIOS))
                {
                    if (string.Compare(engine.name, engine.NETBIOS, true) != 0)
                        instance = engine.name;
                }
                var sServiceName = Utilities.GetServiceInternalString("PelvatraOffloadGeneratorService",
                    instance);
                var serviceDisplayName = Utilities.GetServiceDisplayString("Pelvatra Omega Offload Generator",
                    instance);
                // The progress callback is optional; the null-conditional call skips reporting
                // when no UI is attached.
                GlobalVariables.g_fnShowProgress?.Invoke(30, "Removing Windows service '{0}' on machine {1}", serviceDisplayName,
                    NETBIOSNAME);
                ServiceInstaller.Uninstall(NETBIOSNAME, sServiceName);
                //try deleting the home_path
                if (!string.IsNullOrEmpty(engine.home_path))
                {
                    // The stored home path is resolved against NETBIOSNAME before deletion because
                    // the agent's folder belongs to that machine, not necessarily this one.
                    var homePath = Utilities.GetUNCPath(NETBIOSNAME, engine.home_path, true);
                    try
                    {
                        // A recursive delete removes the whole home tree in one call.
                        Directory.Delete(homePath, true);
                    }
                    catch (Exception e)
                    {
                        log.DebugFormat("Could not delete directory: {0} ({1})", homePath, e.ExceptionToString());
                        // A folder that cannot be deleted now is queued in g_PostUninstallFolders,
                        // and the agent still counts as removed.
                        GlobalVariables.g_PostUninstallFolders.Add(homePath);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // Errors are logged with the agent name and fall through to return false.
                log.ErrorFormat("Failed to uninstall Offload Generator '{0}'. Exception: {1}", engine.name, e.ExceptionToString());
            }
            return false;
        }

        /// <summary>
        /// Uninstalls the local Omega engine. Order: stop and remove the service, unregister from
        /// the mother (not on a Primary), clean up the motor and agent tables, remove AAM/AOF
        /// (Primary only), clear the registry, then delete the share and the files. Does nothing
        /// but log when the engine is not installed.
        /// </summary>
        public static void UninstallOmega()
        {
            string motherAlias = null;//dummy variable
            try
            {
                string motherBaseUrl = null;
                string eDAUserUrl = null;
                // Everything below runs only when an installed engine was detected; otherwise the
                // method just logs and returns.
                if (GlobalVariables.g_bOmegaInstalled)
                {
                    GlobalVariables.g_fnShowProgress?.Invoke(1, "Removing Windows service '{0}'",
                        GlobalVariables.OmegaServiceDisplayName);
                    // The Windows service is removed first; the later steps then work on the
                    // configuration, databases and folder it used.
                    ServiceInstaller.Uninstall(Environment.MachineName, GlobalVariables.OmegaServiceName);
                    GlobalVariables.g_fnShowProgress?.Invoke(10, "Removed Windows service '{0}'",
                        GlobalVariables.OmegaServiceDisplayName);

                    // A Primary has no mother to unregister from; Secondary and Offload engines
                    // remove their own record on the mother Generator first.
                    if (GlobalVariables.g_eOmegaServiceType != PelvatraOmegaCommon.EngineType.Primary)
                    {
                        //try removing entry from database
                        try
                        {
                            string mother;
                            // Reads the service's own .config in the install folder. A missing
                            // file or "mother" setting throws MyUserException, which the catch
                            // below only logs, so unregistration problems never stop the local
                            // cleanup.
                            var config = GlobalVariables.GetOmegaSvcMainConfiguration(GlobalVariables.g_OmegaInstallPath);
                            if (config == null)
                                throw new MyUserException("Could not load {0}",
                                    GlobalVariables.g_OmegaInstallPath + @"\" + GlobalVariables.OmegaProcess + ".config");
                            mother = config.AppSettings.Settings["mother"]?.Value;
                            if (string.IsNullOrEmpty(mother))
                                throw new MyUserException("Could not determine Mother Generator");
                            // ParseMotherAlias returns the host part to connect to and writes any
                            // alias through the ref argument.
                            mother = Utilities.ParseMotherAlias(mother, ref motherAlias);
                            // HTTP is used when the "remote" setting is "webapi" (any case,
                            // because of ToLower) or when UseHttp is set globally. Otherwise the
                            // engine is deleted over the SSL socket client.
                            var remote = config.AppSettings.Settings["remote"]?.Value?.ToLower();
                            if (remote == "webapi" || GlobalVariables.UseHttp)
                            {
                                motherBaseUrl = config.AppSettings.Settings["mother_base_url"]?.Value;
                                if (string.IsNullOrEmpty(motherBaseUrl))
                                    motherBaseUrl = $"http://{mother}:{GlobalVariables.HttpPort}";
                                try
                                {
                                    // Secondary engines are deleted from the Daughters endpoint
                                    // and other types from TrustedAgents. For example, engine
                                    // "SEC1" as a Secondary gives
                                    // "/api/Daughters/Delete?name=SEC1".
                                    eDAUserUrl =
                                        $"{(GlobalVariables.g_eOmegaServiceType == EngineType.Secondary ? "/api/Daughters/Delete?name=" : "/api/TrustedAgents/Delete?name=")}{GlobalVariables.EngineName}";
#pragma warning disable CA2000 // Dispose objects before losing scope
                                    // A 30-second timeout bounds the blocking wait below, so an
                                    // unreachable mother cannot hang the uninstall indefinitely.
                                    using (HttpClient httpClient = new HttpClient()
                                    {
                                        Timeout = new TimeSpan(0, 0, 30)
                                    })
#pragma warning restore CA2000 // Dispose objects before losing scope
                                    {
                                        httpClient.BaseAddress = new Uri(motherBaseUrl);
                                        httpClient.DefaultRequestHeaders.Accept.Clear();
                                        httpClient.DefaultRequestHeaders.Accept.Add(
                                            new MediaTypeWithQualityHeaderValue("application/json"));

                                        //send user header created using transformation
                                        httpClient.DefaultRequestHeaders.Add("OmegaUser",
                                            AWSHttpHeader.GetOmegaUser());

                                        // The GET is made synchronous by waiting on the task;
                                        // timeouts and connection failures surface from Wait and
                                        // reach the catch below.
                                        var response = httpClient.GetAsync(eDAUserUrl);
                                        response.Wait();
                                        if (!response.Result.IsSuccessStatusCode)
                                        {
                                            // Error text priority: the Message field of a
                                            // SimpleHttpResponse JSON body, then the raw body when
                                            // the JSON cannot be parsed, then response.ToString()
                                            // when the text is still null.
                                            var readTask = response.Result.Content.ReadAsStringAsync();
                                            readTask.Wait();
                                            string error = null;
                                            if (readTask.Result != null)
                                            {
                                                try
                                                {
                                                    error = JsonConvert
                                                        .DeserializeObject<SimpleHttpResponse>(readTask.Result).Message;
                                                }
                                                catch
                                                {
                                                    error = readTask.Result;
                                                }
                                            }
                                            if (error == null)
                                                error = response.ToString();
                                            throw new MyUserException(
                                                "Could not delete database entry for Generator '{0}' ({1})",
                                                GlobalVariables.EngineName, error);
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Every failure in the HTTP branch, including the
                                    // MyUserException thrown just above, is rewrapped with the
                                    // same wording and then ends in the log.
                                    throw new MyUserException(
                                        "Could not delete database entry for Generator '{0}' ({1})",
                                        GlobalVariables.EngineName, e.ExceptionSimpleToString());
                                }
                            }
                            else
                            {
                                // Port choice: ssl_port when it parses, else the "port" setting
                                // plus one (for example "4500" gives 4501). When neither setting
                                // is present, the SSLPort default is kept.
                                int port = GlobalVariables.SSLPort;
                                var portSetting = config.AppSettings.Settings["ssl_port"]?.Value;
                                if (portSetting == null || !int.TryParse(portSetting, out port))
                                {
                                    portSetting = config.AppSettings.Settings["port"]?.Value;
                                    if (portSetting != null && int.TryParse(portSetting, out port))
                                        port++;
                                }

                                using (var myipport = new MyIpport())
                                {
                                    // The payload carries only the engine name and the Secondary
                                    // flag; null members are omitted from the JSON.
                                    var postData = JsonConvert.SerializeObject(new OmegaDeleteEngineInfo()
                                        {
                                            engine = GlobalVariables.EngineName,
                                            is_SECONDARY_GENERATOR = GlobalVariables.g_eOmegaServiceType == EngineType.Secondary,
                                        }, Formatting.None,
                                        new JsonSerializerSettings()
                                        {
                                            NullValueHandling = NullValueHandling.Ignore,
                                        });
                                    try
                                    {
                                        // Connect, send DELETE_ENGINE, then block until the client
                                        // signals eventDone; status and data are read only after
                                        // that signal.
                                        myipport.ConnectSSL(mother, port);
                                        myipport.SendReqData(SSLServerRequest.DELETE_ENGINE, postData);
                                        myipport.eventDone.WaitOne();
                                    }
                                    catch (Exception e)
                                    {
                                        throw new MyUserException(e.ExceptionSimpleToString());
                                    }

                                    // A non-success status becomes an error carrying the server's
                                    // data text, or "Unknown" when it is empty.
                                    if (myipport.status != SSLClientStatus.Success)
                                        throw new MyUserException(
                                            "Could not delete database entry for Generator '{0}' ({1})",
                                            GlobalVariables.EngineName,
                                            string.IsNullOrEmpty(myipport.data) ? "Unknown" : myipport.data);
                                }

                            }
                        }
                        catch (Exception e)
                        {
                            // Unregistration failures are logged as errors only, so the uninstall
                            // continues with local cleanup.
                            log.Error(e.ExceptionSimpleToString());
                        }
                    }

                    // Offload engines have no local registry and database state of their own, so
                    // only Primary and Secondary engines clean up their motor and agent tables.
                    if (GlobalVariables.g_eOmegaServiceType != PelvatraOmegaCommon.EngineType.Offload)
                    {
                        // The registry key that GetSqlSettings reads: a Secondary uses
                        // "Software\Pelvatra\PELVATRA_OMEGA@DAUGHTER".
                        var regKey = "Software\\Pelvatra\\PELVATRA_OMEGA";
                        if (GlobalVariables.g_eOmegaServiceType == PelvatraOmegaCommon.EngineType.Secondary)
                        {
                            regKey += "@DAUGHTER";
                            // A Secondary keeps its AAM and AOF data under the Omega install path.
                            // These globals are set before the database paths are resolved below.
                            GlobalVariables.g_AAMInstallPath = GlobalVariables.g_OmegaInstallPath;
                            GlobalVariables.g_AOFInstallPath = GlobalVariables.g_OmegaInstallPath;
                        }


                        // The motor and agent table cleanup runs only when GetSqlSettings returns
                        // true; otherwise this whole block is skipped.
                        if (OmegaSetupHelper.GetSqlSettings(regKey, GlobalVariables.g_OmegaInstallPath))
                        {
                            if (GlobalVariables.g_eOmegaServiceType == PelvatraOmegaCommon.EngineType.Secondary)
                            {
                                // A Secondary points both the AAM and AOF databases at the Omega
                                // database.
                                GlobalVariables.g_AAM_Database = GlobalVariables.GetOmegaDatabase();
                                GlobalVariables.g_AOF_Database = GlobalVariables.GetOmegaDatabase();
                            }
                            else
                            {
                                // Primary: a missing AAM database path is derived from the install
                                // path for the file-based SQL types. For example, "C:\P\AAM" with
                                // SQLITE gives "C:\P\AAM\AAM.db", and with SqlServerCompact gives
                                // "AAM.sdf". Other SQL types leave the path empty.
                                if (string.IsNullOrEmpty(GlobalVariables.g_AAM_Database))
                                {
                                    if (string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath))
                                    {
                                        throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AAMInstallPath");
                                    }

                                    if (GlobalVariables.g_SqlType == MySQLType.SQLITE)
                                    {
                                        GlobalVariables.g_AAM_Database = $@"{GlobalVariables.g_AAMInstallPath}\AAM.db";
                                    }
                                    else if (GlobalVariables.g_SqlType == MySQLType.SqlServerCompact)
                                    {
                                        if (string.IsNullOrEmpty(GlobalVariables.g_AAMInstallPath))
                                            throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AAMInstallPath");
                                        GlobalVariables.g_AAM_Database = $@"{GlobalVariables.g_AAMInstallPath}\AAM.sdf";
                                    }
                                }

                                // Same derivation for AOF: SQLITE gives "AOF.db" and
                                // SqlServerCompact gives "AOF.sdf" under g_AOFInstallPath.
                                if (string.IsNullOrEmpty(GlobalVariables.g_AOF_Database))
                                {
                                    if (string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath))
                                    {
                                        throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AOFInstallPath");
                                    }

                                    if (GlobalVariables.g_SqlType == MySQLType.SQLITE)
                                        GlobalVariables.g_AOF_Database = $@"{GlobalVariables.g_AOFInstallPath}\AOF.db";
                                    else if (GlobalVariables.g_SqlType == MySQLType.SqlServerCompact)
                                        GlobalVariables.g_AOF_Database = $@"{GlobalVariables.g_AOFInstallPath}\AOF.sdf";
                                }
                            }

                            // COPIA is initialised before any query; the motor table is then
                            // checked before it is read.
                            InitializeCOPIA();
                            PelvatraGSO_COPIA.CheckObjectDB<OmegaMotorTable>(true);
                            List<string> motors;
                            try
                            {
                                // Motor names are captured before this engine's row is deleted, so
                                // agents scheduled by this engine still match the filter below. If
                                // the query fails, only this engine's name is used.
                                motors = PelvatraGSO_COPIA.Query<OmegaMotorTable>()
                                    .Select(m => m.name)
                                    .ToList(); //get the list of motors before removing itself
                            }
                            catch (Exception)
                            {
                                motors = new List<string> { GlobalVariables.EngineName };
                            }

                            //try deleting from omegamotortable
                            try
                            {
                                // A failed delete is swallowed; the Any() check below then still
                                // sees this engine's row, and agent removal is skipped.
                                PelvatraGSO_COPIA.Delete<OmegaMotorTable>(m => m.name == GlobalVariables.EngineName);
                            }
                            catch (Exception)
                            {
                            }


                            // Agents are removed only when no motor remains at all. The last motor
                            // to leave therefore removes the local (remote == false) agents
                            // scheduled by any motor captured above.
                            var anyMotorLeft = PelvatraGSO_COPIA.Query<OmegaMotorTable>().Any();
                            if (!anyMotorLeft)
                            {
                                var agents = PelvatraOmega_COPIA.Query<OmegaAgentTable>(m => m.remote == false && motors.Contains(m.scheduler)).ToList();
                                foreach (var engine in agents)
                                {
                                    // An agent's row is deleted only after its service and folder
                                    // removal succeeded, so failed agents stay listed.
                                    if (UninstallOmegaAgent(engine))
                                    {
                                        try
                                        {
                                            PelvatraOmega_COPIA.Delete<OmegaAgentTable>(m => m.name == engine.name);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Only a Primary hosts the AAM and AOF components; each adds its share to
                    // the progress base.
                    if (GlobalVariables.g_eOmegaServiceType == PelvatraOmegaCommon.EngineType.Primary)
                    {
                        UninstallAAM();
                        // The progress base grows by an integer share per component. With 4
                        // components, each adds 100/4 = 25, giving 50 after both; with 3, each
                        // adds 33, giving 66.
                        GlobalVariables.g_BaseProgressPer += (100 / GlobalVariables.g_TotalComponentsToInstall);
                        UninstallAOF();
                        GlobalVariables.g_BaseProgressPer += (100 / GlobalVariables.g_TotalComponentsToInstall);
                    }

                    GlobalVariables.g_fnShowProgress?.Invoke(50, "Removing product system registry entries...");

                    var productKey = "PELVATRA_OMEGA";
                    if (GlobalVariables.g_eOmegaServiceType == PelvatraOmegaCommon.EngineType.Secondary)
                        productKey += "@DAUGHTER";
                    // The product registry is cleared before the files are deleted; Secondary engines use
                    // the "@DAUGHTER" key so that a Primary on the same machine is left alone.
                    OmegaSetupHelper.ConfigureProducts(GlobalVariables.g_OmegaInstallPath, productKey, true, GlobalVariables.g_eOmegaServiceType == PelvatraOmegaCommon.EngineType.Offload);
                    GlobalVariables.g_fnShowProgress?.Invoke(50, "Removed");

                    GlobalVariables.g_fnShowProgress?.Invoke(80, "Deleting product files...");

                    // The share from GetOmegaShare is removed before the install folder is
                    // deleted.
                    Utilities.DeleteShareFolder(GetOmegaShare());

                    try
                    {
                        // If the folder cannot be deleted, for example because files are still in
                        // use, it is queued in g_PostUninstallFolders and the uninstall still logs
                        // success.
                        Directory.Delete(GlobalVariables.g_OmegaInstallPath, true);
                    }
                    catch (Exception e)
                    {
                        log.DebugFormat("Could not delete directory: {0} ({1})",
                            GlobalVariables.g_OmegaInstallPath, e.ExceptionToString());
                        GlobalVariables.g_PostUninstallFolders.Add(GlobalVariables.g_OmegaInstallPath);
                    }

                    GlobalVariables.g_fnShowProgress?.Invoke(90, "Deleted product files in folder '{0}'", GlobalVariables.g_OmegaInstallPath);

                    log.InfoFormat("Successfully uninstalled {0} service at machine {1}",
                        GlobalVariables.OmegaServiceDisplayName, Environment.MachineName);
                }
                else
                {
                    log.InfoFormat("{0} service is not installed at machine {1}",
                        GlobalVariables.OmegaServiceDisplayName, Environment.MachineName);
                }
            }
            catch (Exception e)
            {
                // Any escaping exception, such as the internal-error checks for empty install
                // paths, is rethrown as MyUserException naming the service. Mother unregistration
                // failures never reach this point because they are caught earlier.
                throw new MyUserException("Failed to uninstall {0} service. Exception: {1}",
                    GlobalVariables.OmegaServiceDisplayName, e.ExceptionToString());
            }
        }

        /// <summary>
        /// Extension dispatcher over the rule tables: the runtime type is tested against each
        /// concrete table in turn, and calculateCheckSum is called on the value cast to the first
        /// match. A null rule or any unlisted type fails every test and throws "Not implemented".
        /// </summary>
        public static string calculateCheckSum<T>(this T rule) where T : OmegaBaselineRuleTable
        {
            if (rule is OmegaRuleSLATable)
                return (rule as OmegaRuleSLATable).calculateCheckSum();
            if (rule is OmegaRuleCommandTable)
                return (rule as OmegaRuleCommandTable).calculateCheckSum();
            if (rule is OmegaRuleAS400StatusTable)
                return (rule as OmegaRuleAS400StatusTable).calculateCheckSum();
            if (rule is OmegaRuleAS400PerfTable)
                return (rule as OmegaRuleAS400PerfTable).calculateCheckSum();
            if (rule is OmegaRuleAS400TextTable)
                return (rule as OmegaRuleAS400TextTable).calculateCheckSum();
            if (rule is OmegaRuleAS400MsgQTable)
                return (rule as OmegaRuleAS400MsgQTable).calculateCheckSum();
            if (rule is OmegaRuleWUSTable)
                return (rule as OmegaRuleWUSTable).calculateCheckSum();
            if (rule is OmegaRulePrinterTable)
                return (rule as OmegaRulePrinterTable).calculateCheckSum();
            if (rule is OmegaRuleRegTable)
                return (rule as OmegaRuleRegTable).calculateCheckSum();
            if (rule is OmegaRuleFileTable)
                return (rule as OmegaRuleFileTable).calculateCheckSum();
            if (rule is OmegaRuleConnectTable)
                return (rule as OmegaRuleConnectTable).calculateCheckSum();
            if (rule is OmegaRuleSSLCertTable)
                return (rule as OmegaRuleSSLCertTable).calculateCheckSum();
            if (rule is OmegaRulePSTable)
                return (rule as OmegaRulePSTable).calculateCheckSum();
            if (rule is OmegaRuleWMITable)
                return (rule as OmegaRuleWMITable).calculateCheckSum();
            if (rule is OmegaRuleUnixTable)
                return (rule as OmegaRuleUnixTable).calculateCheckSum();
            
            // The dispatch continues with down, service, process and performance rules; a new rule
            // table needs its own branch here, ahead of the throw.
            if (rule is OmegaRuleDownTable)
                return (rule as OmegaRuleDownTable).calculateCheckSum();
            if (rule is OmegaRuleServiceTable)
                return (rule as OmegaRuleServiceTable).calculateCheckSum();
            if (rule is OmegaRuleProcTable)
                return (rule as OmegaRuleProcTable).calculateCheckSum();
            if (rule is OmegaRulePerfTable)
                return (rule as OmegaRulePerfTable).calculateCheckSum();
            throw new MyUserException("Not implemented");
        }
        #endregion

        #region COPIA

        #region Migrator

        /// <summary>
        /// With bRefresh false, existing users only get their name re-derived as the uppercase of
        /// original_name; an empty table switches to refresh mode. With bRefresh true, every row is
        /// removed first. In refresh mode, the method then seeds the Administrators group, the
        /// service account (unless gMSA or a local service account is used) and the installing
        /// user, all with the Administrator role.
        /// </summary>
        private static void SeedUserTable(bool bRefresh)
        {
            using (var ctx = PelvatraGSO_COPIA.GetDbContext())
            {
                var omegauser = ctx.omegausers.ToList();
                if (!bRefresh)
                {
                    //if existing just refresh the name field to use uppercase since its the unique index
                    //and it is used to search even by rest api

                    if (omegauser.Count <= 0)
                        bRefresh = true;
                    else
                    {
                        foreach (var usr in omegauser)
                        {
                            // Rows that lack original_name keep their current casing there. For
                            // example, name "svc_x" becomes original "svc_x" and name "SVC_X".
                            if (string.IsNullOrEmpty(usr.original_name))
                            {
                                usr.original_name = usr.name;
                                usr.name = usr.name.ToUpper();
                            }
                            else
                                usr.name = usr.original_name.ToUpper();
                        }

                        ctx.SaveChanges();
                    }
                }
                else
                {
                    // Removal is saved before any seeding, so roles edited earlier are lost on
                    // refresh.
                    ctx.omegausers.RemoveRange(omegauser);
                    ctx.SaveChanges();
                }

                if (bRefresh)
                {
                    var user = new OmegaUserTable()
                    {
                        uuid = Guid.NewGuid(),
                        original_name = "Administrators",
                        user_type = (byte) UserOrGroup.Group,
                        not_allowed = false
                    };
                    // The name column is the uppercase form of original_name: "Administrators"
                    // becomes "ADMINISTRATORS".
                    user.name = user.original_name.ToUpper();
                    user.roles = "Administrator";
                    user.record_header.Initialize(true, null, false);
                    // The checksum is taken only after every field and the header are set;
                    // changing a field afterwards would need a new checksum.
                    user.record_header.md5_checksum = user.calculateCheckSum();
                    ctx.omegausers.Add(user);
                    // The group row is saved on its own, before the account rows are added.
                    ctx.SaveChanges();
                    log.InfoFormat("Added Windows group '{0}' as Pelvatra Omega logon account", user.original_name);

                    // A named service account gets its own Administrator row; gMSA and local
                    // service account installs have no such account to add.
                    if (!GlobalVariables.g_bUseGMSA && !GlobalVariables.g_bUseLocalServiceAccount)
                    {
                        user = new OmegaUserTable()
                        {
                            uuid = Guid.NewGuid(),
                            original_name = GlobalVariables.g_ServiceAcct,
                            user_type = (byte) UserOrGroup.User,
                            not_allowed = false
                        };
                        user.name = user.original_name.ToUpper();
                        user.roles = "Administrator";
                        user.record_header.Initialize(true, null, false);
                        user.record_header.md5_checksum = user.calculateCheckSum();
                        ctx.omegausers.Add(user);
                    }
                    
                    //always add whomever is installing the engine as the administrator

                    string installingUsername;
                    if (string.Compare(Environment.UserDomainName, Environment.MachineName, true) == 0) //local account
                        installingUsername = Environment.UserName;
                    else
                        installingUsername = $@"{Environment.UserDomainName}\{Environment.UserName}";

                    // The comparison ignores case, matching the uppercase unique name. Service
                    // account "CORP\op1" and installer "corp\OP1" therefore produce a single row.
                    if (string.Compare(GlobalVariables.g_ServiceAcct, installingUsername, true) !=0)
                    {
                        user = new OmegaUserTable()
                        {
                            uuid = Guid.NewGuid(),
                            original_name = installingUsername,
                            user_type = (byte) UserOrGroup.User,
                            not_allowed = false
                        };
                        user.name = user.original_name.ToUpper();
                        user.roles = "Administrator";
                        user.record_header.Initialize(true, null, false);
                        user.record_header.md5_checksum = user.calculateCheckSum();
                        ctx.omegausers.Add(user);
                    }

                    //save
                    ctx.SaveChanges();
                    log.InfoFormat("Added Windows group '{0}' as Pelvatra Omega logon account", user.original_name);
                }
            }
        }



        #endregion
        #endregion
    }
}
