/*
 * Reads setup command-line switches into shared GlobalVariables state, then inspects the local
 * machine and a remote mother node to work out what is installed and what a setup run must touch.
 * ParseArguments fills globals such as the engine alias and the transport flags.
 * TestInstalledComponents then uses that alias to probe the Omega, AAM, AOF and NGINX services,
 * writing install paths, versions, service types and SQL settings into GlobalVariables.
 * TestOmegaMotherExist, TestOmegaEngineExist and TestAAMMotherExist reach a mother node through a
 * UNC share, an SSL socket via MyIpport or an HTTP API, chosen by the bRemote and bUseHttp flags.
 * TestRequireSql reads the Do flags and the detected service types, so its answer depends on those
 * globals being set first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using log4net.Repository;

using PelvatraCommon;
using PelvatraSetupCommon;
using RalriTor;
using PelvatraEngineCache;
using PelvatraOmegaCommon;
using PelvatraOmegaCore;
using PelvatraOmegaDataLink;
using PelvatraWin32APIHelper;
using AAMCommon;
using AOFCommon;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {

        //
        #region public static void ParseArguments(string[] args)

        public static void ParseArguments(string[] args)
        {
            // Any exception, such as int.Parse failing on "/port:abc", is logged as fatal and ends
            // parsing. Arguments after the bad one are not applied, and the method still returns
            // normally.
            try
            {
                // Arguments are applied in order, so a later switch that writes the same global
                // wins. For example, "/https /remote" leaves g_bUseHttp and g_bUseHttps null.
                // Unrecognized arguments are skipped without any message.
                for (int i = 0; i < args.Length; i++)
                {
                    string sArg = args[i];
                    // Switch names are matched case-insensitively by lowering the argument. Values
                    // after the colon are cut from the original string, so "/INPUT:C:\Data" stores
                    // "C:\Data" with its case kept.
                    if (sArg.ToLower() == "/single")
                    {
                        GlobalVariables.g_bSingleUpgrade = true;
                    }
                    else if (sArg.ToLower().StartsWith("/input:"))
                    {
                        // The substring starts right after the prefix and keeps any later colons,
                        // so a drive-letter path such as "/input:D:\x" yields "D:\x".
                        GlobalVariables.g_InputPath = sArg.Substring("/input:".Length);
                    }
                    else if (sArg.ToLower().StartsWith("/engine_alias:"))
                    {
                        // The alias is upper-cased here. The service probes compare it with the
                        // config "alias" setting using ordinal, case-sensitive equality, so a
                        // config value of "b" fails against "/engine_alias:b", which becomes "B".
                        GlobalVariables.g_EngineAlias = sArg.Substring("/engine_alias:".Length).ToUpper();
                    }
                    else if (sArg.ToLower() == "/uninstall")
                    {
                        GlobalVariables.g_bUninstallOnly = true;
                    }
                    else if (sArg.ToLower() == "/forceupgrade")
                    {
                        GlobalVariables.g_forceUpgradeAllEngine = true;
                    }
                    else if (sArg.ToLower() == "/dr")
                    {
                        GlobalVariables.g_bDR = true;
                    }
                    else if (sArg.ToLower() == "/relax")
                    {
                        GlobalVariables.g_relaxRequirement = true;
                    }
                    else if (sArg.ToLower() == "/keep_old_db")
                    {
                        // The presence of /keep_old_db clears g_bCleanDatabase; no switch in this
                        // parser sets it back to true.
                        GlobalVariables.g_bCleanDatabase = false;
                    }
                    else if (sArg.ToLower().StartsWith("/ip2l:"))
                    {
                        GlobalVariables.g_IP2LocationUrl = sArg.Substring("/ip2l:".Length);
                    }
                    else if (sArg.ToLower().StartsWith("/cluster:"))
                    {
                        GlobalVariables.g_ClusterName = sArg.Substring("/cluster:".Length);
                    }
                    else if (sArg.ToLower().StartsWith("/other_motor:"))
                    {
                        GlobalVariables.g_OtherMotor = sArg.Substring("/other_motor:".Length);
                    }
                    else if (sArg.ToLower() == "/remote" || sArg.ToLower() == "/ssl")
                    {
                        // "/remote" and "/ssl" select the SSL socket transport by setting both
                        // HTTP flags to null rather than false.
                        GlobalVariables.g_bRemote = true;
                        GlobalVariables.g_bUseHttp = null;
                        GlobalVariables.g_bUseHttps = null;
                    }
                    else if (sArg.ToLower() == "/webapi" || sArg.ToLower() == "/http")
                    {
                        // "/webapi" and "/http" choose plain HTTP: g_bUseHttp is true while
                        // g_bUseHttps is null.
                        GlobalVariables.g_bRemote = true;
                        GlobalVariables.g_bUseHttp = true;
                        GlobalVariables.g_bUseHttps = null;
                    }
                    else if (sArg.ToLower() == "/https")
                    {
                        // "/https" sets both HTTP flags true, so the three transport branches give
                        // null/null, true/null and true/true respectively.
                        GlobalVariables.g_bRemote = true;
                        GlobalVariables.g_bUseHttp = true;
                        GlobalVariables.g_bUseHttps = true;
                    }
                    else if (sArg.ToLower().StartsWith("/port:"))
                    {
                        // int.Parse throws on non-numeric or out-of-range text such as
                        // "/port:99999999999", which lands in the catch below and stops parsing.
                        // "/ssl_port:" does not start with "/port:", so the two prefixes never
                        // collide.
                        GlobalVariables.g_HttpPort = int.Parse(sArg.Substring("/port:".Length));
                    }
                    else if (sArg.ToLower().StartsWith("/ssl_port:"))
                    {
                        GlobalVariables.g_SSLPort = int.Parse(sArg.Substring("/ssl_port:".Length));
                    }
                    else if (sArg.ToLower() == "/sql_trust_server_cert")
                    {
                        GlobalVariables.g_TrustServerCertificate = true;
                    }
                    else if (sArg.ToLower() == "/sql_encrypt")
                    {
                        GlobalVariables.g_Encrypt = true;
                    }
                    else if (sArg.ToLower().StartsWith("/parent:"))
                    {
                        GlobalVariables.g_ParentPath = sArg.Substring("/parent:".Length);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging is the only reaction, so the caller gets no signal that parsing stopped
                // early.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        #endregion

        #region TestDotNet

        /// <summary>
        /// Find .Net installed
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool TestDotNet(out string message)
        {
            // Returns true with a "Discovered" message. Otherwise it returns false with one of
            // three messages: framework absent or too old, lookup error, or exception text.
            try
            {
                string slatest;
                string error;
                // The check runs against the local machine name. slatest carries the newest
                // version found even on failure, and error is set only when the lookup itself
                // failed.
                if (Utilities.TestDotNet45PlusVersion(Environment.MachineName, out slatest, out error) == false)
                {
                    // An empty error means the lookup worked but found nothing new enough; any
                    // version that was found is appended on a new line.
                    if (string.IsNullOrEmpty(error))
                    {
                        message = ".Net Frameworks 4.5 or later is not installed. It is required for " + GlobalVariables.ProductName;
                        if (string.IsNullOrEmpty(slatest) == false)
                        {
                            message += string.Format("\r\n(Found version: {0})", slatest);
                        }
                    }
                    else
                    {
                        // A non-empty error means the version could not be read at all, so the
                        // message reports the error instead of a found version.
                        message = string.Format("Could not determine installed .Net Frameworks. Version 4.5 or later is required. Error: {0}", error);
                    }
                    return false;
                }
                else
                {
                    message = string.Format("Discovered .NET Framework {0}", slatest);
                }
                return true;
            }
            catch (Exception ex)
            {
                // The out parameter must be assigned on every path, so the exception path builds
                // its own message and returns false.
                message = string.Format("Could not determine installed .Net Frameworks. Version 4.5 or later is required. Exception: {0}", ex.ExceptionToString());
                return false;
            }
        }

        #endregion

        #region TestAAMServiceInstalled

        /// <summary>
        /// Test if PelvatraAlertMechanism Service is installed
        /// </summary>
        /// <returns></returns>
        private static bool TestAAMServiceInstalled(ref string installPath, ref string assemblyVersion, ref AAMServiceType type)
        {
            // All three ref values are reset first, so a false return leaves installPath and
            // assemblyVersion empty and type as AAMService.
            installPath = string.Empty;
            assemblyVersion = string.Empty;
            type = AAMServiceType.AAMService;

            bool installed = false;

            // The probe sets g_eAAMServiceType before each ServiceIsInstalled call on
            // GlobalVariables.AAMServiceName, trying AlertListener, then AlertSender, then
            // AAMService. The global is left holding the matching type, or AAMService if nothing
            // was found. When the caller passes g_eAAMServiceType itself as type, these writes and
            // the type assignments touch the same field.
            GlobalVariables.g_eAAMServiceType = AAMServiceType.AlertListener;
            installed = ServiceInstaller.ServiceIsInstalled(Environment.MachineName, GlobalVariables.AAMServiceName);
            if (installed)
            {
                type = AAMServiceType.AlertListener;
            }
            else
            {
                GlobalVariables.g_eAAMServiceType = AAMServiceType.AlertSender;
                installed = ServiceInstaller.ServiceIsInstalled(Environment.MachineName, GlobalVariables.AAMServiceName);
                if (installed)
                {
                    type = AAMServiceType.AlertSender;
                }
                else
                {
                    GlobalVariables.g_eAAMServiceType = AAMServiceType.AAMService;
                    installed = ServiceInstaller.ServiceIsInstalled(Environment.MachineName, GlobalVariables.AAMServiceName);
                }
            }

            // Not installed means none of the three probes matched; installPath and
            // assemblyVersion stay empty.
            if (!installed)
            {
                return false;
            }

            // The service binary path supplies both the install folder and the file version; that
            // folder is then used to load the service's .config file.
            ServiceInfo info = ServiceInstaller.GetServiceInfo(Environment.MachineName, GlobalVariables.AAMServiceName);
            installPath = Path.GetDirectoryName(info.binaryPathName);

            //
            // Extract Version info
            //
            FileVersionInfo fi = FileVersionInfo.GetVersionInfo(info.binaryPathName);
            assemblyVersion = fi.FileVersion;

            //
            // Check engine alias
            //
            Configuration config = GlobalVariables.GetAAMSvcConfiguration(installPath);
            // A missing "alias" key yields null through the null-conditional, which is treated the
            // same as an empty value.
            string g = config.AppSettings.Settings["alias"]?.Value;
            bool bEngineAliasMatch = true;
            // An empty config alias matches only an empty requested alias; otherwise the two must
            // be equal. Example: config "B" with "/engine_alias:b" compares "B" with "B" and
            // matches, while an empty config with alias "B" does not.
            if (string.IsNullOrEmpty(g))
            {
                bEngineAliasMatch = string.IsNullOrEmpty(GlobalVariables.g_EngineAlias);
            }
            else
            {
                bEngineAliasMatch = (g == GlobalVariables.g_EngineAlias);
            }
            if (bEngineAliasMatch == false)
            {
                // A mismatch aborts with MyUserException, which TestInstalledComponents turns into
                // a false return and an error string.
                throw new MyUserException("Pooled Generator setting in {0} does not match service instance name: {1}", GlobalVariables.AAMServiceProcess + ".config", GlobalVariables.g_EngineAlias);
            }

            //
            // Determine AAM Service type
            //
            if (GlobalVariables.g_eAAMServiceType == AAMServiceType.AAMService)
            {
                g = config.AppSettings.Settings["generator"]?.Value;
                if (!string.IsNullOrEmpty(g) && g.ToLower() == "standalone")
                {
                    type = AAMServiceType.StandaloneAAMService;
                }
                else
                {
                    type = AAMServiceType.AAMService;
                }

                //
                // Extract SQL settings
                //
                OmegaSetupHelper.GetSqlSettings("Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM", installPath);
            }

            // This is written as "neither listener nor sender" rather than an equality test with
            // AAMService. That way it still holds when type and the global are the same field and
            // the generator check above has changed them to StandaloneAAMService. A fresh
            // SQLDbCfgInfo is then filled by Link.
            if (GlobalVariables.g_eAAMServiceType != AAMServiceType.AlertListener && GlobalVariables.g_eAAMServiceType != AAMServiceType.AlertSender)
            {
                //
                // Get link
                //
                GlobalVariables.g_AAM_SQLDbCfgInfo = new SQLDbCfgInfo();
                Link.GetAAMSqlSettings(ref GlobalVariables.g_AAM_SQLDbCfgInfo, false, installPath);
            }

            return true;
        }

        #endregion

        #region TestAOFServiceInstalled

        /// <summary>
        /// Follows the AAM probe but checks a single service name with no type probing. When not
        /// installed, it returns false with an empty path and version and leaves type untouched.
        /// Otherwise it reads the version, checks the alias, sets the generator type and loads the
        /// AOF SQL settings.
        /// </summary>
        private static bool TestAOFServiceInstalled(ref string installPath, ref string assemblyVersion, ref AOFServiceType type)
        {
            installPath = string.Empty;
            assemblyVersion = string.Empty;
            if (ServiceInstaller.ServiceIsInstalled(Environment.MachineName, GlobalVariables.AOFServiceName) == false)
            {
                return false;
            }

            // The binary path of the installed service gives the install folder for config lookup
            // and the file whose version is reported.
            ServiceInfo info = ServiceInstaller.GetServiceInfo(Environment.MachineName, GlobalVariables.AOFServiceName);
            installPath = Path.GetDirectoryName(info.binaryPathName);

            //
            // Extract Version info
            //
            FileVersionInfo fi = FileVersionInfo.GetVersionInfo(info.binaryPathName);
            assemblyVersion = fi.FileVersion;

            //
            // Check engine alias
            //
            Configuration config = GlobalVariables.GetAOFSvcConfiguration(installPath);
            string g = config.AppSettings.Settings["alias"]?.Value;
            bool bEngineAliasMatch = true;
            if (string.IsNullOrEmpty(g))
            {
                bEngineAliasMatch = string.IsNullOrEmpty(GlobalVariables.g_EngineAlias);
            }
            else
            {
                bEngineAliasMatch = (g == GlobalVariables.g_EngineAlias);
            }
            if (bEngineAliasMatch == false)
            {
                throw new MyUserException("Pooled Generator setting in {0} does not match service instance name: {1}", "AOFSvc.exe.config", GlobalVariables.g_EngineAlias);
            }

            //
            // Determine AOF Service type
            //
            g = config.AppSettings.Settings["generator"]?.Value;
            // "standalone" in any case selects StandaloneAOFService; an empty, missing or any
            // other value selects AOFService.
            if (string.IsNullOrEmpty(g))
            {
                type = AOFServiceType.AOFService;
            }
            else if (g.ToLower() == "standalone")
            {
                type = AOFServiceType.StandaloneAOFService;
            }
            else
            {
                type = AOFServiceType.AOFService;
            }

            //
            // Get link
            //
            GlobalVariables.g_AOF_SQLDbCfgInfo = new SQLDbCfgInfo();
            // g_AOF_SQLDbCfgInfo starts from a new instance on every call before Link fills it
            // from the install folder.
            Link.GetAOFSqlSettings(ref GlobalVariables.g_AOF_SQLDbCfgInfo, false, installPath);

            return true;
        }

        #endregion

        #region TestOmegaServiceInstalled

        /// <summary>
        /// Test if PelvatraOmega Service is installed
        /// </summary>
        /// <returns></returns>
        private static bool TestOmegaServiceInstalled(ref string installPath, ref string assemblyVersion, ref EngineType type)
        {
            // Mirrors the AAM probe. g_eOmegaServiceType is set to Offload, then Secondary, then
            // Primary before each check of GlobalVariables.OmegaServiceName. type is reset to
            // Primary first, so a false return reports Primary.
            installPath = string.Empty;
            assemblyVersion = string.Empty;
            type = EngineType.Primary;

            bool installed = false;

            GlobalVariables.g_eOmegaServiceType = EngineType.Offload;
            installed = ServiceInstaller.ServiceIsInstalled(Environment.MachineName, GlobalVariables.OmegaServiceName);
            if (installed)
            {
                type = EngineType.Offload;
            }
            else
            {
                GlobalVariables.g_eOmegaServiceType = EngineType.Secondary;
                installed = ServiceInstaller.ServiceIsInstalled(Environment.MachineName, GlobalVariables.OmegaServiceName);
                if (installed)
                {
                    type = EngineType.Secondary;
                }
                else
                {
                    GlobalVariables.g_eOmegaServiceType = EngineType.Primary;
                    installed = ServiceInstaller.ServiceIsInstalled(Environment.MachineName, GlobalVariables.OmegaServiceName);
                }
            }

            if (!installed)
            {
                return false;
            }

            ServiceInfo info = ServiceInstaller.GetServiceInfo(Environment.MachineName, GlobalVariables.OmegaServiceName);
            // The install folder is taken from the service binary path and later used for both the
            // config file and the SQL link lookup.
            installPath = Path.GetDirectoryName(info.binaryPathName);

            // Extract Version info
            //
            FileVersionInfo fi = FileVersionInfo.GetVersionInfo(info.binaryPathName);
            assemblyVersion = fi.FileVersion;

            //
            // Check engine alias
            //
            Configuration config = GlobalVariables.GetOmegaSvcConfiguration(installPath);
            string g = config.AppSettings.Settings["alias"]?.Value;
            bool bEngineAliasMatch = true;
            if (string.IsNullOrEmpty(g))
            {
                bEngineAliasMatch = string.IsNullOrEmpty(GlobalVariables.g_EngineAlias);
            }
            else
            {
                bEngineAliasMatch = (g == GlobalVariables.g_EngineAlias);
            }
            if (bEngineAliasMatch == false)
            {
                throw new MyUserException("Pooled Generator setting in {0} does not match service instance name: {1}", "PelvatraOmegaMain.exe.config", GlobalVariables.g_EngineAlias);
            }

            //
            // service account
            //
            GlobalVariables.g_ServiceAcct = info.startName;
            if (GlobalVariables.g_ServiceAcct.EndsWith("$"))
            {
                GlobalVariables.g_bUseGMSA = true;
                GlobalVariables.g_ServiceAcct = GlobalVariables.g_ServiceAcct.Substring(0, GlobalVariables.g_ServiceAcct.Length - 1);
            }
            else
            {
                GlobalVariables.g_bUseGMSA = false;
            }

            // type is Offload here only when the first probe matched, so agent installs skip the
            // config "type" lookup and the SQL settings entirely.
            if (type != EngineType.Offload) // skip Agent
            {
                //
                // Determine Engine Type
                //
                g = config.AppSettings.Settings["type"]?.Value.ToUpper();
                // The null-conditional short-circuits the whole chain, so a missing "type" key
                // gives null rather than an exception and falls into the empty branch below.
                SQLDbCfgInfo sqlSettings = new SQLDbCfgInfo();
                // With no type setting, the engine is treated as Primary. Unlike the switch
                // branches, this path fills g_Omega_Database but does not assign g_SqlDatabase.
                if (string.IsNullOrEmpty(g))
                {
                    //
                    // Get SQL link
                    //
                    type = EngineType.Primary;
                    Link.GetOmegaSqlSettings(false, ref sqlSettings, false, installPath);
                    GlobalVariables.g_SqlServer = sqlSettings.SqlServer;
                    GlobalVariables.g_Omega_Database = sqlSettings.SqlDatabase;
                    GlobalVariables.g_SqlLogon = sqlSettings.SqlLogon;
                    GlobalVariables.g_SqlPassword = sqlSettings.SqlPassword;
                }
                else
                {
                    // Values are compared upper-cased. "MOTHER" and any unknown value give Primary
                    // and pass false as the first Link argument. "SECONDARY" reads the "mother"
                    // setting and passes true. "AGENT" switches to Offload and loads no SQL
                    // settings.
                    switch (g)
                    {
                        case "MOTHER":
                            type = EngineType.Primary;
                            //
                            // Get SQL link
                            //
                            Link.GetOmegaSqlSettings(false, ref sqlSettings, false, installPath);
                            GlobalVariables.g_SqlServer = sqlSettings.SqlServer;
                            // The general and the Omega-specific database globals both receive the
                            // same database name.
                            GlobalVariables.g_SqlDatabase = GlobalVariables.g_Omega_Database = sqlSettings.SqlDatabase;
                            GlobalVariables.g_SqlLogon = sqlSettings.SqlLogon;
                            GlobalVariables.g_SqlPassword = sqlSettings.SqlPassword;
                            break;
                        case "SECONDARY":
                            type = EngineType.Secondary;
                            // The mother node name is stored upper-cased; a missing "mother" key
                            // leaves g_Mother null through the short-circuited chain.
                            GlobalVariables.g_Mother = config.AppSettings.Settings["mother"]?.Value.ToUpper();

                            //
                            // Get SQL link
                            //
                            Link.GetOmegaSqlSettings(true, ref sqlSettings, false, installPath);
                            GlobalVariables.g_SqlServer = sqlSettings.SqlServer;
                            GlobalVariables.g_SqlDatabase = GlobalVariables.g_Omega_Database = sqlSettings.SqlDatabase;
                            GlobalVariables.g_SqlLogon = sqlSettings.SqlLogon;
                            GlobalVariables.g_SqlPassword = sqlSettings.SqlPassword;
                            break;
                        case "AGENT":
                            // An AGENT config overrides the probe result even though the service
                            // matched a non-Offload probe, and no SQL globals are written.
                            type = EngineType.Offload;
                            break;
                        default:
                            type = EngineType.Primary;

                            //
                            // Get SQL link
                            //
                            Link.GetOmegaSqlSettings(false, ref sqlSettings, false, installPath);
                            GlobalVariables.g_SqlServer = sqlSettings.SqlServer;
                            GlobalVariables.g_SqlDatabase = GlobalVariables.g_Omega_Database = sqlSettings.SqlDatabase;
                            GlobalVariables.g_SqlLogon = sqlSettings.SqlLogon;
                            GlobalVariables.g_SqlPassword = sqlSettings.SqlPassword;
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The NGINX service name is derived from "NGINX" and the engine alias, so the result
        /// depends on g_EngineAlias having been parsed first.
        /// </summary>
        public static bool TestNGINXInstalled()
        {
            string nginxSvcName = Utilities.GetServiceInternalString("NGINX", GlobalVariables.g_EngineAlias);
            return ServiceInstaller.ServiceIsInstalled(Environment.MachineName, nginxSvcName);
        }

        #endregion

        //
        #region public static bool TestInstalledComponents(out string err)
        //

        public static bool TestInstalledComponents(out string err)
        {
            // Returns false with the exception text in err when any probe throws, for example on
            // an alias mismatch. Globals already written before the throw keep their values.
            err = string.Empty;
            try
            {
                // Pelvatra Omega
                GlobalVariables.g_bOmegaInstalled = TestOmegaServiceInstalled(ref PelvatraSetupCommon.GlobalVariables.g_OmegaInstallPath, ref GlobalVariables.g_OmegaVersion, ref GlobalVariables.g_eOmegaServiceType);
                if (GlobalVariables.g_bOmegaInstalled)
                {
                    // On a Primary engine, AAM and AOF are located through the Omega config's
                    // share settings or default paths. They are judged installed by the presence
                    // of their main executables rather than by a service lookup, and their service
                    // types are fixed to the plain service kinds.
                    if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
                    {
                        Configuration config = GlobalVariables.GetOmegaSvcConfiguration(GlobalVariables.g_OmegaInstallPath);

                        // Inspect AAM
                        GlobalVariables.g_AAMInstallPath = config.AppSettings.Settings["AAM_share"]?.Value;
                        // An empty or missing "AAM_share" falls back to a default path built from
                        // the alias and the Omega install folder. For example, a share value of
                        // "D:\AAM" leads to a check of "D:\AAM\AAMMain.exe".
                        if (string.IsNullOrEmpty(GlobalVariables.g_AAMInstallPath))
                        {
                            GlobalVariables.g_AAMInstallPath = OmegaDefaults.GetDefaultAAMInstallPath(GlobalVariables.g_EngineAlias, GlobalVariables.g_OmegaInstallPath);
                        }
                        GlobalVariables.g_eAAMServiceType = AAMServiceType.AAMService;
                        // The empty-path test comes first, so File.Exists is never asked about a
                        // bare "\AAMMain.exe".
                        GlobalVariables.g_bAAMInstalled = !string.IsNullOrEmpty(GlobalVariables.g_AAMInstallPath) && File.Exists(GlobalVariables.g_AAMInstallPath + "\\AAMMain.exe");
                        if (GlobalVariables.g_bAAMInstalled)
                        {
                            // The version is read only when the executable exists; otherwise
                            // g_AAMVersion keeps whatever value it already had.
                            FileVersionInfo fi = FileVersionInfo.GetVersionInfo(GlobalVariables.g_AAMInstallPath + "\\AAMMain.exe");
                            GlobalVariables.g_AAMVersion = fi.FileVersion;
                        }

                        // Inspect AOF
                        GlobalVariables.g_AOFInstallPath = config.AppSettings.Settings["AOF_share"]?.Value;
                        if (string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath))
                        {
                            GlobalVariables.g_AOFInstallPath = OmegaDefaults.GetDefaultAOFInstallPath(GlobalVariables.g_EngineAlias, GlobalVariables.g_OmegaInstallPath);
                        }
                        GlobalVariables.g_eAOFServiceType = AOFServiceType.AOFService;
                        GlobalVariables.g_bAOFInstalled = !string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath) && File.Exists(GlobalVariables.g_AOFInstallPath + "\\AOFMain.exe");
                        if (GlobalVariables.g_bAOFInstalled)
                        {
                            FileVersionInfo fi = FileVersionInfo.GetVersionInfo(GlobalVariables.g_AOFInstallPath + "\\AOFMain.exe");
                            GlobalVariables.g_AOFVersion = fi.FileVersion;
                        }
                    }
                    else
                    {
                        // Secondary or Agent
                        GlobalVariables.g_bAAMInstalled = false;
                        // Secondary and agent engines report AAM and AOF as not installed without
                        // probing them; their paths and versions are left unchanged.
                        GlobalVariables.g_bAOFInstalled = false;
                    }
                }
                else
                {
                    // Pelvatra AAM
                    GlobalVariables.g_bAAMInstalled = TestAAMServiceInstalled(ref GlobalVariables.g_AAMInstallPath, ref GlobalVariables.g_AAMVersion, ref GlobalVariables.g_eAAMServiceType);

                    // Pelvatra AOF
                    GlobalVariables.g_bAOFInstalled = TestAOFServiceInstalled(ref GlobalVariables.g_AOFInstallPath, ref GlobalVariables.g_AOFVersion, ref GlobalVariables.g_eAOFServiceType);
                }

                // NGINX is checked on every path that reaches here, regardless of which components
                // were found.
                GlobalVariables.g_bNGINXInstalled = TestNGINXInstalled();
                return true;
            }
            catch (Exception ex)
            {
                err = ex.ExceptionToString();
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Resolves the mother node's engine type and, for a Primary mother, its daughter cluster
        /// list. g_UsedDaughterClusters is cleared first, so it stays null unless that list is
        /// fetched. Access failures raise MyUserException, while failures during the list fetch are
        /// swallowed.
        /// </summary>
        public static void TestOmegaMotherExist(string mother, string alias, bool bRemote, bool bUseHttp, out EngineType engineType)
        {
            GlobalVariables.g_UsedDaughterClusters = null;
            if (!bRemote)
            {
                string share;
                // The share is named PelvatraOmega when there is no alias or the alias equals the
                // machine name, compared case-insensitively. Otherwise it is PelvatraOmega@alias.
                // For example, mother "SRV1" with alias "B" gives \\SRV1\PelvatraOmega@B.
                if (string.IsNullOrEmpty(alias) || string.Compare(mother, alias, true) == 0)
                {
                    share = string.Format(@"\\{0}\{1}", mother, "PelvatraOmega");
                }
                else
                {
                    share = string.Format(@"\\{0}\{1}@{2}", mother, "PelvatraOmega", alias);
                }
                // The WO subfolder must be reachable before the config is read; if it is not, the
                // error names that folder.
                string wopath = share + @"\WO";
                if (!Directory.Exists(wopath))
                {
                    throw new MyUserException("Could not access network folder: {0}", wopath);
                }

                string config = share + @"\PelvatraOmegaSvc.exe.config";
                // The mother's PelvatraOmegaSvc.exe.config is opened over the share. A missing
                // "type" gives Primary, "SECONDARY" gives Secondary, "AGENT" gives Offload, and
                // any other value gives Primary.
                Configuration cfg = Utilities.GetExternalConfiguration(config);
                string g = cfg.AppSettings.Settings["type"]?.Value?.ToUpper();
                if (g != null)
                {
                    switch (g)
                    {
                        case "SECONDARY":
                            engineType = EngineType.Secondary;
                            break;
                        case "AGENT":
                            engineType = EngineType.Offload;
                            break;
                        default:
                            engineType = EngineType.Primary;
                            break;
                    }
                }
                else
                {
                    engineType = EngineType.Primary;
                }
            }
            else
            {
                // Without HTTP, the request goes over the SSL socket client: it connects to the
                // mother on GlobalVariables.SSLPort, sends CheckOmegaMotor, and blocks on
                // eventDone.WaitOne() with no timeout.
                if (!bUseHttp)
                {
                    using (MyIpport ipport = new MyIpport())
                    {
                        try
                        {
                            ipport.ConnectSSL(mother, GlobalVariables.SSLPort);
                            ipport.SendReqData(SSLServerRequest.CheckOmegaMotor, null);
                            ipport.eventDone.WaitOne();
                        }
                        catch (Exception ex)
                        {
                            // Only connect, send and wait are inside this try; their errors are
                            // rethrown as MyUserException carrying the short exception text.
                            throw new MyUserException(ex.ExceptionSimpleToString());
                        }

                        if (ipport.status == SSLClientStatus.Success)
                        {
                            // A successful reply of "True" in any case means Primary, and any
                            // other text means Secondary, so the remote paths never yield Offload.
                            engineType = (string.Compare(ipport.data, "True", true) == 0) ? EngineType.Primary : EngineType.Secondary;
                        }
                        else
                        {
                            // On a failed status, the reply data becomes the error text, or
                            // "Unknown" when it is empty.
                            throw new MyUserException(string.IsNullOrEmpty(ipport.data) ? "Unknown" : ipport.data);
                        }
                    }
                }
                else
                {
                    // The HTTP path builds its base address from the mother name and
                    // GlobalVariables.HttpPort, sends JSON accept and OmegaUser headers, and waits
                    // synchronously on the GET with a 30-second client timeout.
                    string baseUri = string.Format("http://{0}:{1}", mother, GlobalVariables.HttpPort);
                    try
                    {
                        using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                        {
                            client.BaseAddress = new Uri(baseUri);
                            client.DefaultRequestHeaders.Accept.Clear();
                            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                            client.DefaultRequestHeaders.Add("OmegaUser", AWSHttpHeader.GetOmegaUser());

                            var task = client.GetAsync("api/OmegaSystemInfo/IsMotherEngine");
                            task.Wait();
                            if (!task.Result.IsSuccessStatusCode)
                            {
                                throw new MyUserException("Could not access Mother Generator ({0})", baseUri);
                            }
                            // The JSON bool body maps true to Primary and false to Secondary.
                            engineType = (task.Result.ParseHttpResponse<bool>()) ? EngineType.Primary : EngineType.Secondary;
                        }
                    }
                    catch
                    {
                        // The bare catch replaces every failure, including timeouts, parse errors
                        // and the non-success exception above, with one message naming the base
                        // URI.
                        throw new MyUserException("Could not access Mother Generator ({0})", baseUri);
                    }
                }
            }

            // Only a Primary mother is asked for its daughter clusters. This step also runs after
            // the share path and picks SSL or HTTP by bUseHttp alone.
            if (engineType == EngineType.Primary)
            {
                try
                {
                    if (!bUseHttp)
                    {
                        using (MyIpport ipport = new MyIpport())
                        {
                            try
                            {
                                ipport.ConnectSSL(mother, GlobalVariables.SSLPort);
                                ipport.SendReqData(SSLServerRequest.OmegaDaughterClusterList, null);
                                ipport.eventDone.WaitOne();
                            }
                            catch (Exception ex)
                            {
                                throw new MyUserException(ex.ExceptionSimpleToString());
                            }

                            if (ipport.status == SSLClientStatus.Success)
                            {
                                // The SSL reply is a JSON list of strings; TypeNameHandling.None
                                // stops the deserializer from honoring embedded type names.
                                GlobalVariables.g_UsedDaughterClusters = JsonConvert.DeserializeObject<List<string>>(ipport.data, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None });
                            }
                            else
                            {
                                throw new MyUserException(string.IsNullOrEmpty(ipport.data) ? "Unknown" : ipport.data);
                            }
                        }
                    }
                    else
                    {
                        // The HTTP variant calls api/Daughters/GetDaughterClusters with the same
                        // headers and timeout as the type check.
                        string baseUri = string.Format("http://{0}:{1}", mother, GlobalVariables.HttpPort);
                        try
                        {
                            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                            {
                                client.BaseAddress = new Uri(baseUri);
                                client.DefaultRequestHeaders.Accept.Clear();
                                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                client.DefaultRequestHeaders.Add("OmegaUser", AWSHttpHeader.GetOmegaUser());

                                var task = client.GetAsync("api/Daughters/GetDaughterClusters");
                                task.Wait();
                                if (!task.Result.IsSuccessStatusCode)
                                {
                                    throw new MyUserException("Could not access Mother Generator ({0})", baseUri);
                                }
                                GlobalVariables.g_UsedDaughterClusters = task.Result.ParseHttpResponse<List<string>>();
                            }
                        }
                        catch
                        {
                            throw new MyUserException("Could not access Mother Generator ({0})", baseUri);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Asks the mother whether an engine with the given name exists, over SSL or HTTP chosen by
        /// bUseHttp. It returns true only for an affirmative reply and throws MyUserException when
        /// the mother cannot be reached or reports an error.
        /// </summary>
        public static bool TestOmegaEngineExist(string mother, string alias, bool bRemote, bool bUseHttp, string engine)
        {
            bool exist;
            if (!bUseHttp)
            {
                using (MyIpport ipport = new MyIpport())
                {
                    try
                    {
                        ipport.ConnectSSL(mother, GlobalVariables.SSLPort);
                        // The engine name is the request payload; a reply of "True" in any case
                        // means the engine exists.
                        ipport.SendReqData(SSLServerRequest.CheckOmegaEngine, engine);
                        ipport.eventDone.WaitOne();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException(ex.ExceptionSimpleToString());
                    }

                    if (ipport.status == SSLClientStatus.Success)
                    {
                        exist = string.Compare(ipport.data, "True", true) == 0;
                    }
                    else
                    {
                        throw new MyUserException(string.IsNullOrEmpty(ipport.data) ? "Unknown" : ipport.data);
                    }
                }
            }
            else
            {
                string baseUri = string.Format("http://{0}:{1}", mother, GlobalVariables.HttpPort);
                try
                {
                    using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                    {
                        client.BaseAddress = new Uri(baseUri);
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        client.DefaultRequestHeaders.Add("OmegaUser", AWSHttpHeader.GetOmegaUser());

                        // The name is passed as the name query parameter. A non-success status or
                        // any other failure surfaces as the same "Could not access" error.
                        var task = client.GetAsync($"api/OmegaSystemInfo/EngineExist?name={engine}");
                        task.Wait();

                        if (!task.Result.IsSuccessStatusCode)
                        {
                            throw new MyUserException("Could not access Mother Generator ({0})", baseUri);
                        }

                        exist = task.Result.ParseHttpResponse<bool>();
                    }
                }
                catch
                {
                    throw new MyUserException("Could not access Mother Generator ({0})", baseUri);
                }
            }
            return exist;
        }

        /// <summary>
        /// Checks only that the AAM mother is reachable; it returns nothing and signals failure by
        /// throwing MyUserException.
        /// </summary>
        public static void TestAAMMotherExist(string mother, string alias, bool bRemote, bool bUseHttp)
        {
            if (!bRemote)
            {
                string share;
                // The share is named the same way as in TestOmegaMotherExist, using
                // PelvatraAlertMechanism and ending in \WO.
                if (string.IsNullOrEmpty(alias) || string.Compare(mother, alias, true) == 0)
                {
                    share = string.Format(@"\\{0}\{1}\WO", mother, "PelvatraAlertMechanism");
                }
                else
                {
                    share = string.Format(@"\\{0}\{1}@{2}\WO", mother, "PelvatraAlertMechanism", alias);
                }
                if (!Directory.Exists(share))
                {
                    throw new MyUserException("Could not access network folder: {0}", share);
                }
            }
            else
            {
                if (!bUseHttp)
                {
                    using (MyIpport ipport = new MyIpport())
                    {
                        try
                        {
                            ipport.ConnectSSL(mother, GlobalVariables.SSLPort);
                            ipport.SendReqData(SSLServerRequest.AlertMechanismEngineList, null);
                            ipport.eventDone.WaitOne();
                        }
                        catch (Exception ex)
                        {
                            throw new MyUserException(ex.ExceptionSimpleToString());
                        }

                        if (ipport.status == SSLClientStatus.Success)
                        {
                            // The reply is deserialized outside the try, so malformed JSON throws
                            // a Newtonsoft exception instead of MyUserException.
                            List<ClusterEngineInfo> engineInfoList = JsonConvert.DeserializeObject<List<ClusterEngineInfo>>(ipport.data, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None });
                        }
                        else
                        {
                            throw new MyUserException(string.IsNullOrEmpty(ipport.data) ? "Unknown" : ipport.data);
                        }
                    }
                }
                else
                {
                    string baseUri = string.Format("http://{0}:{1}", mother, GlobalVariables.HttpPort);
                    try
                    {
                        using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                        {
                            client.BaseAddress = new Uri(baseUri);
                            client.DefaultRequestHeaders.Accept.Clear();
                            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                            client.DefaultRequestHeaders.Add("OmegaUser", AWSHttpHeader.GetOmegaUser());

                            //
                            // Get pooled generator list to see if it's a mother node
                            //
                            var task = client.GetAsync("api/AAMMotors/GetEngineList");
                            task.Wait();
                            // Only the status code is checked and the body is not read, so any
                            // success status counts as reachable.
                            if (!task.Result.IsSuccessStatusCode)
                            {
                                throw new MyUserException("Could not access Mother Generator ({0})", baseUri);
                            }
                        }
                    }
                    catch
                    {
                        throw new MyUserException("Could not access Mother Generator ({0})", baseUri);
                    }
                }
            }
        }

        //
        #region TestRequireSql
        //

        /// <summary>
        /// Test pointer to Sql Server is required
        /// </summary>
        /// <returns></returns>
        public static bool TestRequireSql()
        {
            // This method never clears a true g_bRequireSql. The false assignment below is reached
            // only when the flag is already false, so a true value on entry is returned unchanged.
            if (GlobalVariables.g_bDoAAM)
            {
                // The AAM service and standalone kinds need SQL; the listener and sender kinds
                // leave the flag as it was.
                switch (GlobalVariables.g_eAAMServiceType)
                {
                    case AAMServiceType.AAMService:
                    case AAMServiceType.StandaloneAAMService:
                        // reinstall
                        GlobalVariables.g_bRequireSql = true;
                        break;
                    case AAMServiceType.AlertListener:
                    case AAMServiceType.AlertSender:
                    default:
                        break;
                }
            }

            if (!GlobalVariables.g_bRequireSql)
            {
                // AOF always needs SQL. Because of the else-if, the Omega type is not examined
                // when AOF is being handled.
                if (GlobalVariables.g_bDoAOF)
                {
                    GlobalVariables.g_bRequireSql = true;
                }
                else if (GlobalVariables.g_bDoOmega)
                {
                    // Primary and Secondary engines need SQL, while Offload does not. Example:
                    // with AAM and AOF off and Omega on, Offload returns false and Secondary
                    // returns true.
                    switch (GlobalVariables.g_eOmegaServiceType)
                    {
                        case EngineType.Primary:
                        case EngineType.Secondary:
                            // reinstall
                            GlobalVariables.g_bRequireSql = true;
                            break;
                        case EngineType.Offload:
                            GlobalVariables.g_bRequireSql = false;
                            break;
                    }
                }
            }

            // The answer also stays in g_bRequireSql for later code that reads the global.
            return GlobalVariables.g_bRequireSql;
        }

        #endregion
    }
}
