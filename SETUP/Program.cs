/*
 * Runs a console setup that installs, upgrades or uninstalls server components, driven by
 * command-line switches and environment variables. Main hooks assembly resolution and hands off to
 * MainHelper. MainHelper has OmegaSetupCore.ParseArguments and ParseACLArguments fill shared
 * static state, both the fields of Program and GlobalVariables. It then checks .NET, a
 * machine-wide setup mutex and administrator rights. Once TestInstalledComponents has run,
 * SelectProduct settles the operation and the g_bDo* flags. Upgrade and uninstall branch off at
 * once; install first passes license, service-account, mother, prerequisite and SQL checks before
 * Install runs. Every step reports through log4net, and the process exit code is 0, 1 or 9999.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using PelvatraSetupCommon;
using PelvatraCommon;
using PelvatraOmegaCommon;
using CalneNia;
using PelvatraOmegaRTInfo;
using PelvatraRTCore;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using AAMCommon;
using GlobalVariables = CalneNia.GlobalVariables;

namespace SETUP
{
    /// <summary>
    /// All setup state lives in static fields, here and in GlobalVariables, so the methods depend
    /// on the order in which MainHelper calls them. For example, SelectProduct needs
    /// ParseACLArguments and TestInstalledComponents to have run first, and Install needs
    /// SelectProduct to have set the g_bDo* flags.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Logger named after Program's type. The DisplayMessage, ShowProgress and ShowErrorMessage
        /// callbacks passed to OmegaSetupCore.Initialize write through it as well, so the core's
        /// messages end up in the same log.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Index into GlobalVariables.g_InstallComponents, chosen by /product:. The value -1 means
        /// no product was named, and it falls into the default branches of SelectProduct's inner
        /// switches.
        /// </summary>
        static int g_productSel = -1;
        /// <summary>
        /// Holds an OperIndex value from /install, /upgrade or /uninstall. It stays -1 when none of
        /// these is given, which sends SelectProduct to its default branch; that branch picks
        /// install or upgrade from what is already on the machine.
        /// </summary>
        static int g_opSelect = -1;
        /// <summary>
        /// Set by any /sql_* switch, by /ssce or /sqlite, or when SQL settings are copied from
        /// another generator. When SQL is required and this is still false, MainHelper forces the
        /// SQLITE type.
        /// </summary>
        static bool g_bSqlTypeSpecified = false;
        /// <summary>
        /// Set by /show_log. When true, MainHelper's finally block opens the log file through the
        /// shell instead of just logging its path.
        /// </summary>
        static bool g_bShowLog = false;
        /// <summary>
        /// LaunchBrowser waits for the service and opens the UI only when this is false. Otherwise
        /// it just prints where to point a browser.
        /// </summary>
        static bool g_bNoBrowser = true;
        /// <summary>
        /// Stays null unless /secondary, /daughter, /trusted or /agent is given. MainHelper copies
        /// it into GlobalVariables.g_eOmegaServiceType only when the component is not yet
        /// installed, so an existing install keeps its engine type.
        /// </summary>
        static EngineType? g_eOmegaServiceTypeSpecified;
        /// <summary>
        /// Set by /nginx. It sends MainHelper down a short separate path that only installs or
        /// uninstalls NGINX and then exits, skipping all component logic.
        /// </summary>
        static bool g_bInstallNGINX = false;

        /// <summary>
        /// Fills value in priority order. A value already set (normally from a command-line switch)
        /// wins; next comes the environment variable named by varName in upper case; last comes
        /// default_value. For example, if g_InstallPath is empty and INSTALL_PATH is unset, the
        /// supplied default is used.
        /// </summary>
        private static void GetArgValue(ref string value, string varName, string default_value = null)
        {
            if (String.IsNullOrEmpty(value))
            {
                value = System.Environment.GetEnvironmentVariable(varName.ToUpper());
            }
            // An empty or null default is ignored. In that case value may remain null or empty,
            // and later checks such as TestSvcInstallBasic must handle that.
            if (String.IsNullOrEmpty(value) && !String.IsNullOrEmpty(default_value))
            {
                value = default_value;
            }
        }
        /// <summary>
        /// Callback handed to OmegaSetupCore.Initialize. With no UI to show a message box, core
        /// messages are written as warnings.
        /// </summary>
        public static void DisplayMessage(string format, params object[] args)
        {
            log.WarnFormat(format, args);
        }
        /// <summary>
        /// Progress callback for OmegaSetupCore. The percent value is ignored and only the
        /// formatted text is logged at Info and returned. A null or empty format returns
        /// String.Empty without logging anything.
        /// </summary>
        public static string ShowProgress(int percent, string format, params object[] args)
        {
            if (String.IsNullOrEmpty(format))
            {
                return String.Empty;
            }
            string str = String.Format(format, args);
            log.Info(str);
            return str;
        }
        /// <summary>
        /// Error callback for OmegaSetupCore; it writes core errors to the log at Error level.
        /// </summary>
        public static void ShowErrorMessage(string format, params object[] args)
        {
            log.ErrorFormat(format, args);
        }
        /// <summary>
        /// Each switch is compared in lower case, so "/Install" and "/INSTALL" match alike. A
        /// switch is either an exact flag or a "name:value" prefix whose value is the rest of the
        /// argument, taken as written. Unrecognised arguments are passed over. Because arguments
        /// are read in order, a later duplicate overwrites an earlier one. The method returns false
        /// only for an unknown /product: or on an exception. After the loop, any value still empty
        /// is filled from environment variables.
        /// </summary>
        public static bool ParseACLArguments(string[] args)
        {
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string arg = args[i];
                    if (arg.ToLower() == "/show_log")
                    {
                        g_bShowLog = true;
                    }
                    else if (arg.ToLower() == "/install")
                    {
                        g_opSelect = OperIndex.INSTALL;
                    }
                    else if (arg.ToLower() == "/upgrade")
                    {
                        g_opSelect = OperIndex.UPGRADE;
                    }
                    else if (arg.ToLower() == "/uninstall")
                    {
                        g_opSelect = OperIndex.UNINSTALL;
                    }
                    else if (arg.ToLower() == "/lite")
                    {
                        GlobalVariables.g_bLiteLicense = true;
                    }
                    else if (arg.ToLower() == "/secondary"
                        || arg.ToLower() == "/daughter")
                    {
                        // /secondary and /daughter are synonyms. The chained assignment sets both
                        // the live engine type and the record of an explicit request, which
                        // MainHelper later reapplies after component detection.
                        g_eOmegaServiceTypeSpecified = GlobalVariables.g_eOmegaServiceType = EngineType.Secondary;
                    }
                    else if (arg.ToLower() == "/trusted" ||
                        arg.ToLower() == "/agent")
                    {
                        // /trusted and /agent are synonyms and both select EngineType.Offload.
                        // Like the case above, the explicit request is recorded for MainHelper.
                        g_eOmegaServiceTypeSpecified = GlobalVariables.g_eOmegaServiceType = EngineType.Offload;
                    }
                    else if (arg.ToLower() == "/nginx")
                        {
                        g_bInstallNGINX = true;
                    }
                    else if (arg.ToLower().StartsWith("/license:"))
                    {
                        // The value is cut after the literal prefix length, so "/LICENSE:My.lic"
                        // yields "My.lic". The switch name is case-insensitive, but the value
                        // keeps its case.
                        GlobalVariables.g_LicenseFileName = arg.Substring("/license:".Length);
                    }
                    else if (arg.ToLower().StartsWith("/install_path:"))
                    {
                        GlobalVariables.g_InstallPath = arg.Substring("/install_path:".Length);
                    }
                    else if (arg.ToLower().StartsWith("/svc_acct:"))
                    {
                        GlobalVariables.g_ServiceAcct = arg.Substring("/svc_acct:".Length);
                        // A bare name such as "svc" becomes MACHINE\svc, using the local machine
                        // name. A name containing a backslash or '@' is already qualified with a
                        // domain and is kept as given.
                        if (GlobalVariables.g_ServiceAcct.IndexOfAny(new char[] { '\\', '@' }) < 0)
                        {
                            GlobalVariables.g_ServiceAcct = System.Environment.MachineName + "\\" + GlobalVariables.g_ServiceAcct;
                        }
                        // Giving an account or a password switches off the local service account.
                        // TestSvcInstallBasic then validates the account, password and admin
                        // rights instead of only configuring the path.
                        GlobalVariables.g_bUseLocalServiceAccount = false;
                    }
                    else if (arg.ToLower().StartsWith("/svc_password:"))
                    {
                        GlobalVariables.g_ServicePassword = arg.Substring("/svc_password:".Length);
                        GlobalVariables.g_bUseLocalServiceAccount = false;
                    }
                    else if (arg.ToLower().StartsWith("/sql_server:"))
                    {
                        // Any SQL connection switch marks the SQL type as specified, which stops
                        // the later SQLite default. The type itself is set only by /ssce or
                        // /sqlite.
                        g_bSqlTypeSpecified = true;
                        GlobalVariables.g_SqlServer = arg.Substring("/sql_server:".Length);
                    }
                    else if (arg.ToLower().StartsWith("/sql_database:"))
                    {
                        g_bSqlTypeSpecified = true;
                        GlobalVariables.g_SqlDatabase = arg.Substring("/sql_database:".Length);
                    }
                    else if (arg.ToLower().StartsWith("/sql_logon:"))
                    {
                        g_bSqlTypeSpecified = true;
                        GlobalVariables.g_SqlLogon = arg.Substring("/sql_logon:".Length);
                    }
                    else if (arg.ToLower().StartsWith("/sql_password:"))
                    {
                        g_bSqlTypeSpecified = true;
                        GlobalVariables.g_SqlPassword = arg.Substring("/sql_password:".Length);
                    }
                    else if (arg.ToLower() == "/ssce")
                    {
                        g_bSqlTypeSpecified = true;
                        GlobalVariables.g_SqlType = MySQLType.SqlServerCompact;
                    }
                    else if (arg.ToLower() == "/sqlite")
                    {
                        g_bSqlTypeSpecified = true;
                        GlobalVariables.g_SqlType = MySQLType.SQLITE;
                    }
                    else if (arg.ToLower().StartsWith("/mother:"))
                    {
                        // ParseMotherAlias returns the machine part and receives g_MotherAlias by
                        // ref. A /mother_alias: switch that appears later on the command line
                        // still overrides it, because arguments are handled in order.
                        GlobalVariables.g_Mother = Utilities.ParseMotherAlias(arg.Substring("/mother:".Length), ref GlobalVariables.g_MotherAlias);
                    }
                    else if (arg.ToLower().StartsWith("/mother_alias:"))
                    {
                        GlobalVariables.g_MotherAlias = arg.Substring("/mother_alias:".Length);
                    }
                    else if (arg.ToLower().StartsWith("/product:"))
                    {
                        // Surrounding double quotes are trimmed. The name is then matched
                        // case-insensitively against g_InstallComponents, the first match's index
                        // is stored, and the search stops.
                        string product = arg.Substring("/product:".Length);
                        product = product.Trim(new char[] { '\"' });
                        bool bFound = false;
                        for (int p = 0; p < GlobalVariables.g_InstallComponents.Length; p++)
                        {
                            if (String.Compare(GlobalVariables.g_InstallComponents[p], product, true) == 0)
                            {
                                g_productSel = p;
                                bFound = true;
                                break;
                            }
                        }
                        // An unknown product aborts parsing with false. The environment-variable
                        // fallbacks below are then never applied.
                        if (!bFound)
                        {
                            log.InfoFormat("Invalid argument: {0}", arg);
                            return false;
                        }
                    }
                }

                // The remote flag is resolved only if nothing earlier set it. Boolean.TryParse
                // accepts "true" or "false" in any case; an unset or unparsable REMOTE variable
                // gives false.
                if (GlobalVariables.g_bRemote == null)
                {
                    bool val;
                    if (Boolean.TryParse(System.Environment.GetEnvironmentVariable("REMOTE"), out val))
                    {
                        GlobalVariables.g_bRemote = val;
                    }
                    else
                    {
                        GlobalVariables.g_bRemote = false;
                    }
                }
                // These fallbacks run after the loop, so command-line values take precedence. Each
                // environment variable is consulted only for a value that is still empty.
                GetArgValue(ref GlobalVariables.g_LicenseFileName, "LICENSE");
                GetArgValue(ref PelvatraSetupCommon.GlobalVariables.g_InputPath, "INPUT_PATH");
                GetArgValue(ref GlobalVariables.g_InstallPath, "INSTALL_PATH", "C:\\Pelvatra");
                GetArgValue(ref GlobalVariables.g_ServiceAcct, "SERVICE_ACCOUNT", (System.Environment.UserDomainName + "\\" + System.Environment.UserName));
                GetArgValue(ref GlobalVariables.g_ServicePassword, "SERVICE_PASSWORD");
                GetArgValue(ref PelvatraSetupCommon.GlobalVariables.g_SqlServer, "SQL_SERVER");
                GetArgValue(ref PelvatraSetupCommon.GlobalVariables.g_SqlDatabase, "SQL_DATABASE");
                GetArgValue(ref PelvatraSetupCommon.GlobalVariables.g_SqlLogon, "SQL_LOGON");
                GetArgValue(ref PelvatraSetupCommon.GlobalVariables.g_SqlPassword, "SQL_PASSWORD");
                GetArgValue(ref GlobalVariables.g_ClusterName, "OMEGA_CLUSTER");
                GetArgValue(ref GlobalVariables.g_Mother, "MOTHER_ENGINE_MACHINE");
                GetArgValue(ref GlobalVariables.g_MotherAlias, "MOTHER_ENGINE_ALIAS");
                return true;
            }
            catch (Exception exp)
            {
                // Any exception during parsing is logged as fatal with its trace, and the method
                // falls through to return false.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
            }
            return false;
        }
        /// <summary>
        /// Reconciles the requested operation and product with what TestInstalledComponents found,
        /// and rejects conflicts by returning false. An explicit install or upgrade of a named
        /// product only validates and adjusts g_productSel; it does not set any g_bDo* flags. When
        /// no operation was given, it chooses install or upgrade and sets
        /// GlobalVariables.g_operation itself, because MainHelper's earlier switch left it
        /// untouched.
        /// </summary>
        static bool SelectProduct()
        {
            switch (g_opSelect)
            {
                case OperIndex.INSTALL:
                    switch (g_productSel)
                    {
                        case ComponentIndex.OMEGA:
                        case ComponentIndex.OMEGA_GENERATOR:
                        case ComponentIndex.OMEGA_AGENT:
                            // Installing over an existing component is refused with a warning
                            // rather than turning into an upgrade.
                            if (GlobalVariables.g_bOmegaInstalled)
                            {
                                log.WarnFormat("{0} already installed on Generator: {1}", GlobalVariables.OmegaServiceDisplayName, GlobalVariables.EngineName);
                                return false;
                            }
                            // This type may already reflect /secondary or /agent, since MainHelper
                            // applies an explicit type before this call when the component is not
                            // installed.
                            EngineType type = GlobalVariables.g_eOmegaServiceType;
                            // The generic product is narrowed to the index that matches the engine
                            // type: Secondary maps to OMEGA_GENERATOR and Offload to OMEGA_AGENT.
                            // A Primary engine keeps OMEGA.
                            if (g_productSel == ComponentIndex.OMEGA)
                            {
                                if (type == EngineType.Secondary)
                                {
                                    g_productSel = ComponentIndex.OMEGA_GENERATOR;
                                }
                                else if (type == EngineType.Offload)
                                {
                                    g_productSel = ComponentIndex.OMEGA_AGENT;
                                }
                            }
                            else if (g_productSel == ComponentIndex.OMEGA_GENERATOR)
                            {
                                // Naming the generator product together with an Offload switch is
                                // a conflict. Otherwise the engine type is forced to Secondary so
                                // that later checks agree with the product.
                                if (type == EngineType.Offload)
                                {
                                    log.Error("Select product name does not match argument '/OFFLOAD_GENERATOR'");
                                    return false;
                                }
                                GlobalVariables.g_eOmegaServiceType = EngineType.Secondary;
                            }
                            else if (g_productSel == ComponentIndex.OMEGA_AGENT)
                            {
                                // This mirrors the case above. The agent product conflicts with a
                                // Secondary switch, and otherwise forces the Offload type.
                                if (type == EngineType.Secondary)
                                {
                                    log.Error("Select product name does not match argument '/daughter'");
                                    return false;
                                }
                                GlobalVariables.g_eOmegaServiceType = EngineType.Offload;
                            }
                            break;
                        case ComponentIndex.AAM:
                        case ComponentIndex.AAM_SECONDARY:
                        case ComponentIndex.AAM_AGENT:
                            if (GlobalVariables.g_bAAMInstalled)
                            {
                                log.WarnFormat("{0} already installed on Generator: {1}", "Pelvatra Alert Mechanism", GlobalVariables.EngineName);
                                return false;
                            }
                            break;
                        case ComponentIndex.AOF:
                            if (GlobalVariables.g_bAOFInstalled)
                            {
                                log.WarnFormat("{0} already installed on Generator: {1}", "Pelvatra Forecaster", GlobalVariables.EngineName);
                                return false;
                            }
                            break;
                        // With no product, or an index not listed above, the product index is
                        // derived from the engine type. Primary and any unrecognised type both map
                        // to OMEGA.
                        default:
                            if (!GlobalVariables.g_bOmegaInstalled)
                            {
                                switch (GlobalVariables.g_eOmegaServiceType)
                                {
                                    case EngineType.Primary:
                                    default:
                                        g_productSel = ComponentIndex.OMEGA;
                                        break;
                                    case EngineType.Secondary:
                                        g_productSel = ComponentIndex.OMEGA_GENERATOR;
                                        break;
                                    case EngineType.Offload:
                                        g_productSel = ComponentIndex.OMEGA_AGENT;
                                        break;
                                }
                            }
                            else
                            {
                                log.WarnFormat("{0} already installed on Generator: {1}", GlobalVariables.OmegaServiceDisplayName, GlobalVariables.EngineName);
                                return false;
                            }
                            break;
                    }
                    break;
                // Upgrade and uninstall require the named component to be present. With no
                // product, each g_bDo* flag copies its installed flag, so every installed
                // component is processed.
                case OperIndex.UPGRADE:
                case OperIndex.UNINSTALL:
                    switch (g_productSel)
                    {
                        case ComponentIndex.OMEGA:
                        case ComponentIndex.OMEGA_GENERATOR:
                        case ComponentIndex.OMEGA_AGENT:
                            if (!GlobalVariables.g_bOmegaInstalled)
                            {
                                log.WarnFormat("{0} is not installed on Generator: {1}", GlobalVariables.OmegaServiceDisplayName, GlobalVariables.EngineName);
                                return false;
                            }
                            break;
                        case ComponentIndex.AAM:
                        case ComponentIndex.AAM_SECONDARY:
                        case ComponentIndex.AAM_AGENT:
                            if (!GlobalVariables.g_bAAMInstalled)
                            {
                                log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Alert Mechanism", GlobalVariables.EngineName);
                                return false;
                            }
                            break;
                        case ComponentIndex.AOF:
                            if (!GlobalVariables.g_bAOFInstalled)
                            {
                                log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Forecaster", GlobalVariables.EngineName);
                                return false;
                            }
                            break;
                        default:
                            GlobalVariables.g_bDoAAM = GlobalVariables.g_bAAMInstalled;
                            GlobalVariables.g_bDoAOF = GlobalVariables.g_bAOFInstalled;
                            GlobalVariables.g_bDoOmega = GlobalVariables.g_bOmegaInstalled;
                            break;
                    }
                    break;
                // No operation was given, so the installed state decides. A missing component is
                // installed and a present one is upgraded. Both OperIndex and SetupOper are set,
                // because MainHelper's earlier mapping ran while g_opSelect was still -1.
                default:
                    switch (g_productSel)
                    {
                        case ComponentIndex.OMEGA:
                        case ComponentIndex.OMEGA_GENERATOR:
                        case ComponentIndex.OMEGA_AGENT:
                            // For the Omega products, installing also picks up any AAM or AOF that
                            // is missing. For example, with Omega absent, AAM installed and AOF
                            // absent, the result is INSTALL with g_bDoOmega true, g_bDoAAM false
                            // and g_bDoAOF true.
                            if (!GlobalVariables.g_bOmegaInstalled)
                            {
                                g_opSelect = OperIndex.INSTALL;
                                GlobalVariables.g_operation = SetupOper.INSTALL;
                                GlobalVariables.g_bDoAAM = !GlobalVariables.g_bAAMInstalled;
                                GlobalVariables.g_bDoAOF = !GlobalVariables.g_bAOFInstalled;
                                GlobalVariables.g_bDoOmega = !GlobalVariables.g_bOmegaInstalled;
                            }
                            else
                            {
                                g_opSelect = OperIndex.UPGRADE;
                                GlobalVariables.g_operation = SetupOper.UPGRADE;
                                GlobalVariables.g_bDoAAM = GlobalVariables.g_bAAMInstalled;
                                GlobalVariables.g_bDoAOF = GlobalVariables.g_bAOFInstalled;
                                GlobalVariables.g_bDoOmega = GlobalVariables.g_bOmegaInstalled;
                            }
                            break;
                        // The AAM and AOF products change only their own g_bDo* flag. The other
                        // flags keep whatever values they already had.
                        case ComponentIndex.AAM:
                        case ComponentIndex.AAM_SECONDARY:
                        case ComponentIndex.AAM_AGENT:
                            if (!GlobalVariables.g_bAAMInstalled)
                            {
                                g_opSelect = OperIndex.INSTALL;
                                GlobalVariables.g_operation = SetupOper.INSTALL;
                                GlobalVariables.g_bDoAAM = !GlobalVariables.g_bAAMInstalled;
                            }
                            else
                            {
                                g_opSelect = OperIndex.UPGRADE;
                                GlobalVariables.g_operation = SetupOper.UPGRADE;
                                GlobalVariables.g_bDoAAM = GlobalVariables.g_bAAMInstalled;
                            }
                            break;
                        case ComponentIndex.AOF:
                            if (!GlobalVariables.g_bAOFInstalled)
                            {
                                g_opSelect = OperIndex.INSTALL;
                                GlobalVariables.g_operation = SetupOper.INSTALL;
                                GlobalVariables.g_bDoAOF = !GlobalVariables.g_bAOFInstalled;
                            }
                            else
                            {
                                g_opSelect = OperIndex.UPGRADE;
                                GlobalVariables.g_operation = SetupOper.UPGRADE;
                                GlobalVariables.g_bDoAOF = GlobalVariables.g_bAOFInstalled;
                            }
                            break;
                        // With no product, AAM and AOF are included only for a Primary engine.
                        // Secondary and Offload engines get just the Omega component, whether the
                        // operation turns out to be install or upgrade.
                        default:
                            if (!GlobalVariables.g_bOmegaInstalled)
                            {
                                g_opSelect = OperIndex.INSTALL;
                                GlobalVariables.g_operation = SetupOper.INSTALL;
                                if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
                                {
                                    GlobalVariables.g_bDoAAM = !GlobalVariables.g_bAAMInstalled;
                                    GlobalVariables.g_bDoAOF = !GlobalVariables.g_bAOFInstalled;
                                }
                                else
                                {
                                    GlobalVariables.g_bDoAAM = false;
                                    GlobalVariables.g_bDoAOF = false;
                                }
                                GlobalVariables.g_bDoOmega = !GlobalVariables.g_bOmegaInstalled;
                            }
                            else
                            {
                                GlobalVariables.g_operation = SetupOper.UPGRADE;
                                g_opSelect = OperIndex.UPGRADE;
                                if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
                                {
                                    GlobalVariables.g_bDoAAM = GlobalVariables.g_bAAMInstalled;
                                    GlobalVariables.g_bDoAOF = GlobalVariables.g_bAOFInstalled;
                                }
                                else
                                {
                                    GlobalVariables.g_bDoAAM = false;
                                    GlobalVariables.g_bDoAOF = false;
                                }
                                GlobalVariables.g_bDoOmega = GlobalVariables.g_bOmegaInstalled;
                            }
                            break;
                    }
                    break;
            }
            return true;
        }
        /// <summary>
        /// Checks the license file through OmegaSetupCore and rebuilds the list of licensed product
        /// names. It returns false if the check throws or if any product fails its prerequisites.
        /// In MainHelper it is only reached after the file name has been confirmed to exist.
        /// </summary>
        static bool VerifyLicenseFile()
        {
            List<LicensedProductStatus> productStatus = new List<LicensedProductStatus>();
            String strMessage = null;

            try
            {
                // With no file name, lite mode is switched on and the license fields are cleared.
                // No check is run, so productStatus stays empty.
                if (String.IsNullOrEmpty(GlobalVariables.g_LicenseFileName))
                {
                    GlobalVariables.g_bLiteLicense = true;
                    GlobalVariables.g_rt = null;
                    GlobalVariables.g_rt_value = String.Empty;
                }
                else
                {
                    // TestSelectedLicense fills productStatus with one pass or fail entry per
                    // product, outputs g_rt and g_rt_value, and may return a message. Any
                    // exception it throws is logged and turns into false.
                    OmegaSetupCore.TestSelectedLicense(GlobalVariables.g_LicenseFileName, ref productStatus, out GlobalVariables.g_rt, out GlobalVariables.g_rt_value, out strMessage);
                }
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                return false;
            }
            // A message from the license test is logged as a warning even when every product
            // passes.
            if (!string.IsNullOrEmpty(strMessage))
            {
                log.Warn(strMessage);
            }
            // A single failing product rejects the whole license. With one failure the message
            // gives its name and detail; with several it lists each name, a rule line and its
            // detail.
            var products_not_passed = productStatus.Where(m => m.passed == false).ToList();
            if (products_not_passed.Count > 0)
            {
                log.Warn("********************* ERRIR *************************");
                if (products_not_passed.Count == 1)
                {
                    strMessage = String.Format("{0} cannot be installed as its prerequisites are not satisfied.", products_not_passed.First().name);
                    strMessage += Environment.NewLine + Environment.NewLine + products_not_passed.First().detail + Environment.NewLine + Environment.NewLine;
                }
                else
                {
                    strMessage = "Following products cannot be installed as their prerequisites are not satisfied:" + Environment.NewLine + Environment.NewLine;
                    foreach (LicensedProductStatus prod in products_not_passed)
                    {
                        strMessage += prod.name + Environment.NewLine;
                        strMessage += "___________________________________" + Environment.NewLine;
                        strMessage += Environment.NewLine + Environment.NewLine + prod.detail + Environment.NewLine + Environment.NewLine;
                    }
                }
                strMessage += Environment.NewLine;
                log.Fatal(strMessage);
                return false;
            }

            // The licensed list is rebuilt from scratch. A product named in the license is added
            // only if a status entry with the same name, compared case-insensitively, passed;
            // products with no status entry are left out.
            GlobalVariables.g_licensed_products.Clear();
            foreach (RTProduct product in GlobalVariables.g_rt.license.products)
            {
                var prod_st = productStatus.Where(m => String.Compare(m.name, product.name, true) == 0).FirstOrDefault();
                if (prod_st != null && prod_st.passed == true)
                {
                    GlobalVariables.g_licensed_products.Add(product.name);
                }
            }
            return true;
        }
        /// <summary>
        /// Validates the service logon and prepares the install path, returning false with a reason
        /// in err. The steps run in this order: default the path, take the local-account shortcut,
        /// detect the GMSA form, check the account is not empty, check for a password, check admin
        /// rights, test the logon and finally configure the path.
        /// </summary>
        static bool TestSvcInstallBasic(out String err)
        {
            err = String.Empty;
            // An empty path falls back to the core's default. In practice ParseACLArguments has
            // usually already applied the INSTALL_PATH variable or its default.
            if (String.IsNullOrEmpty(GlobalVariables.g_InstallPath))
            {
                GlobalVariables.g_InstallPath = OmegaSetupCore.GetDefaultInstallPath(); 
            }

            // With the local service account, no account, password or logon checks are needed;
            // only the install path is configured.
            if (GlobalVariables.g_bUseLocalServiceAccount)
            {
                return OmegaSetupCore.ConfigureInstallPath(GlobalVariables.g_InstallPath, ref err);
            }
            // A trailing '$' selects GMSA mode. For example "DOMAIN\svc$" becomes "DOMAIN\svc",
            // the password is cleared and g_bUseGMSA is set. If TestGMSA throws, its message
            // becomes err.
            if (GlobalVariables.g_ServiceAcct.EndsWith("$"))
            {
                GlobalVariables.g_ServiceAcct = GlobalVariables.g_ServiceAcct.TrimEnd(new char[] { '$' });
                GlobalVariables.g_ServicePassword = null;
                GlobalVariables.g_bUseGMSA = true;
                try
                {
                    GlobalVariables.TestGMSA(GlobalVariables.g_ServiceAcct);
                }
                catch (Exception exp)
                {
                    err = exp.Message;
                    return false;
                }
            }
            // This check runs after the '$' is trimmed, so the account must still be non-empty in
            // either mode.
            if (String.IsNullOrEmpty(GlobalVariables.g_ServiceAcct))
            {
                err = "Please specify service account";
                return false;
            }
            // A password is required unless GMSA mode is on, since that mode cleared the password
            // above.
            if (!GlobalVariables.g_bUseGMSA && String.IsNullOrEmpty(GlobalVariables.g_ServicePassword))
            {
                err = "Please specify service logon password";
                return false;
            }
            // The account running setup is skipped here, because MainHelper has already confirmed
            // it is an administrator. For GMSA, the '$' is added back for the administrator test.
            if (GlobalVariables.g_ServiceAcct != (System.Environment.UserDomainName + "\\" + System.Environment.UserName))
            {
                if (!OmegaSetupHelper.TestAdministrator(GlobalVariables.g_ServiceAcct + (GlobalVariables.g_bUseGMSA ? "$" : "")))
                {
                    err = "Specified service logon must be a local administrator";
                    return false;
                }
            }
            uint status = 0;
            // Only password accounts get a real logon test. For GMSA there is no password to test.
            if (!GlobalVariables.g_bUseGMSA)
            {
                List<string> accounts = null;
                if (!PelvatraWin32APIHelper.TestLogonUser.TestPassword(GlobalVariables.g_ServiceAcct, GlobalVariables.g_ServicePassword, out accounts, out status))
                {
                    err = "Could not validate password for service account";
                    return false;
                }
            }
            // The install path is configured last, so it only happens once all account checks have
            // passed. A failure leaves its reason in err.
            if (!OmegaSetupCore.ConfigureInstallPath(GlobalVariables.g_InstallPath, ref err))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true when the component being set up needs a mother machine. For Omega that
        /// means a Secondary or Offload engine; for AAM it means an AlertSender or AlertListener.
        /// Omega takes precedence, so the AAM type is ignored whenever g_bDoOmega is set.
        /// </summary>
        static Boolean TestRequireMother()
        {
            if (GlobalVariables.g_bDoOmega)
            {
                return (GlobalVariables.g_eOmegaServiceType == EngineType.Secondary || GlobalVariables.g_eOmegaServiceType == EngineType.Offload);
            }
            else if (GlobalVariables.g_bDoAAM)
            {
                return (GlobalVariables.g_eAAMServiceType == AAMServiceType.AlertSender || GlobalVariables.g_eAAMServiceType == AAMServiceType.AlertListener);
            }
            return false;
        }
        /// <summary>
        /// Shows the lite or full agreement text and asks for consent on the console. The file is
        /// looked for in the input path, or in the assembly directory when no input path is set
        /// yet, as on the NGINX path. If it is not there, the parent directory is used without a
        /// further existence check.
        /// </summary>
        static Boolean ShowSLA()
        {
            string inputPath = String.IsNullOrEmpty(GlobalVariables.g_InputPath) ? Utilities.GetCurrentAssemblyDirectory() : GlobalVariables.g_InputPath;
            string slaFile = inputPath + "\\" + (GlobalVariables.g_bLiteLicense ? "SLA_Lite.TXT" : "SLA.TXT");
            if (!File.Exists(slaFile))
            {
                slaFile = inputPath + "\\..\\" + (GlobalVariables.g_bLiteLicense ? "SLA_Lite.TXT" : "SLA.TXT");
            }
            // The text is paged with MORE through CMD in the same console. Waiting for exit
            // ensures the prompt appears only after the text has been read.
            using (Process process = new Process())
            {
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.FileName = "CMD.exe";
                process.StartInfo.Arguments = "/C MORE /C \"" + slaFile + "\"";
                process.Start();
                process.WaitForExit();
            }
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine("Do you accept Pelvatra Software - Software License and Usage Agreement?");
            Console.WriteLine();
            // The loop ends only by returning. Y or y accepts; N, n, C or c declines; any other
            // key blanks two lines and asks again.
            do
            {
                Console.Write("Press Y to accept, N to cancel ==> ");
                ConsoleKeyInfo answer = Console.ReadKey();
                switch (answer.KeyChar)
                {
                    case 'Y':
                    case 'y':
                        {
                            Console.WriteLine();
                            Console.WriteLine();
                            return true;
                        }
                    case 'C':
                    case 'N':
                    case 'c':
                    case 'n':
                        {
                            return false;
                        }
                    default:
                        {
                            Console.WriteLine();
                            Console.WriteLine();
                        }
                        break;
                }
            } while (true);
        }
        /// <summary>
        /// When g_bNoBrowser is false, it polls up to 20 times at 3-second intervals, about 60
        /// seconds in all, for the service's global web API mutex. Mutex.OpenExisting throws until
        /// that mutex exists, and each miss prints a dot. On success it opens the default browser
        /// and returns true. On a timeout, or when the wait is skipped, it prints the UI address
        /// and returns false.
        /// </summary>
        static Boolean LaunchBrowser()
        {
            try
            {
                if (!g_bNoBrowser)
                {
                    Console.Write("Waiting for {0} service to start...", GlobalVariables.OmegaServiceDisplayName);
                    int maxWait = 20;
                    for (int i = 0; i < maxWait; i++)
                    {
                        System.Threading.Thread.Sleep(3000);
                        try
                        {
                            Mutex mutex = Mutex.OpenExisting("Global\\OmegaWebApiMutex");
                            Console.WriteLine();
                            Console.WriteLine("Started");
                            System.Diagnostics.Process.Start(new ProcessStartInfo("http://localhost:6100/"));
                            return true;
                        }
                        catch
                        {
                            Console.Write(".");
                        }
                    }
                    Console.WriteLine();
                    Console.WriteLine("Timeout");
                }
                Console.WriteLine();
                Console.WriteLine();
                Console.WriteLine("*** Point browser to http://localhost:{0}/ to open Web UI", 6100);
                Console.WriteLine();
                Console.WriteLine();
            }
            catch (Exception exp)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
            }
            return false;
        }
        /// <summary>
        /// Sets up log4net through Log4NetWrapper. Any exception during configuration is swallowed
        /// and reported only as false.
        /// </summary>
        static Boolean ConfigureLogger()
        {
            try
            {
                return new Log4NetWrapper().ConfigureLog4Net(false, null, false, true, true);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// The resolve hook is installed before MainHelper is called. The types MainHelper refers
        /// to are loaded when that method is compiled, which is after the hook is already in place.
        /// </summary>
        static int Main(string[] args)
        {
            PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(System.AppDomain.CurrentDomain);

            return MainHelper(args);
        }
        /// <summary>
        /// Drives the whole run and returns the process exit code. 0 means a completed path, or the
        /// NGINX license being declined. 1 comes from a failed .NET check, a busy setup mutex or a
        /// failed Install, Upgrade or Uninstall. 9999 covers the other failures and unhandled
        /// exceptions. The finally block always runs, releasing the setup mutex and pointing to the
        /// log.
        /// </summary>
        static int MainHelper(string[] args)
        {
            int result = 1;
            Mutex setupMutex = null;

            try
            {
                RalriTor.DbConfigurationUsingModelStore.bDisabled = true;

                // The three callbacks route the core's messages, progress and errors into this
                // program's log.
                OmegaSetupCore.Initialize(DisplayMessage, ShowProgress, ShowErrorMessage, true);

                // Both parsers read the same arguments. ParseACLArguments runs second, so its
                // switch values and environment fallbacks are the ones left in GlobalVariables.
                OmegaSetupCore.ParseArguments(args);
                ParseACLArguments(args);
                // Maps an explicit operation switch onto g_operation. With no switch, g_operation
                // is left for SelectProduct to choose.
                switch (g_opSelect)
                {
                    case OperIndex.INSTALL:
                        GlobalVariables.g_operation = SetupOper.INSTALL;
                        break;
                    case OperIndex.UPGRADE:
                        GlobalVariables.g_operation = SetupOper.UPGRADE;
                        break;
                    case OperIndex.UNINSTALL:
                        GlobalVariables.g_operation = SetupOper.UNINSTALL;
                        break;
                }
                ConfigureLogger();

                string strMessage;
                if (OmegaSetupCore.TestDotNet(out strMessage))
                {
                    log.Info(strMessage);
                }
                else
                {
                    log.Error(strMessage);
                    result = 1;
                    return result;
                }

                // Single-instance guard across sessions. If the global mutex exists, setup waits 3
                // seconds to acquire it and gives up on a timeout, clearing setupMutex so the
                // finally block does not release a mutex it never owned. If the mutex does not
                // exist, OpenExisting throws and the catch creates it already owned.
                try
                {
                    setupMutex = Mutex.OpenExisting("Global\\OmegaSetupMutex");
                    if (!setupMutex.WaitOne(3000))
                    {
                        setupMutex = null;
                        log.Error("Another Pelvatra Omega Lite setup program is running. Please close the program before re-launching Pelvatra Omega Lite setup.");
                        result = 1;
                        return result;
                    }
                }
                catch
                {
                    setupMutex = new Mutex(true, "Global\\OmegaSetupMutex");
                }

                // Passing null tests whether the current process user is an administrator.
                if (!OmegaSetupHelper.TestAdministrator(null))
                {
                    log.Error("Please run setup program as local Administrator");
                    result = 9999;
                    return result;
                }

                // The NGINX path runs before component detection. Any operation other than
                // uninstall, including none or upgrade, shows the agreement and installs;
                // declining returns 0, not 9999.
                if (g_bInstallNGINX)
                {
                    switch (g_opSelect)
                    {
                        case OperIndex.INSTALL:
                        default:
                            if (!ShowSLA())
                            {
                                result = 0;
                                return result;
                            }
                            OmegaSetupCore.InstallNGINX();
                            break;
                        case OperIndex.UNINSTALL:
                            OmegaSetupCore.UninstallNGINX();
                            break;
                    }
                    result = 0;
                    return result;
                }

                // This must come before the type override and SelectProduct, which both read the
                // g_b*Installed flags. If it fails, setup stops with 9999.
                if (!OmegaSetupCore.TestInstalledComponents(out strMessage))
                {
                    log.Error(strMessage);
                    result = 9999;
                    return result;
                }
                // An explicit engine type is applied only when nothing is installed yet; an
                // existing install keeps its own type.
                if (!GlobalVariables.g_bOmegaInstalled && g_eOmegaServiceTypeSpecified != null)
                {
                    GlobalVariables.g_eOmegaServiceType = (EngineType)g_eOmegaServiceTypeSpecified;
                }
                if (!SelectProduct())
                {
                    result = 9999;
                    return result;
                }
                // With no input path, the directory of the running assembly is used. An explicit
                // path must already exist as a directory.
                if (String.IsNullOrEmpty(GlobalVariables.g_InputPath))
                {
                    GlobalVariables.g_InputPath = Utilities.GetCurrentAssemblyDirectory();
                }
                else if (!Directory.Exists(GlobalVariables.g_InputPath))
                {
                    log.ErrorFormat("Invalid input path: {0}", GlobalVariables.g_InputPath);
                    result = 9999;
                    return result;
                }
                // Upgrade and Uninstall return straight from here and skip the license, account,
                // mother and SQL checks below; only install continues. For an Omega install,
                // location detection starts on a background thread, which cannot keep the process
                // alive, and any failure to start it is ignored.
                switch (GlobalVariables.g_operation)
                {
                    case SetupOper.INSTALL:
                        OmegaSetupCore.TestRequireSql();
                        if (GlobalVariables.g_bDoOmega)
                        {
                            try
                            {
                                Thread detectLoc = new Thread(IP2Location.DetermineLocationProc);
                                detectLoc.IsBackground = true;
                                detectLoc.Start();
                            }
                            catch
                            {
                            }
                        }
                        break;
                    case SetupOper.UPGRADE:
                        OmegaSetupCore.TestRequireSql();
                        result = Upgrade();
                        return result;
                    case SetupOper.UNINSTALL:
                        result = Uninstall();
                        return result;
                }
                // Checks the final operation and product after SelectProduct may have changed
                // both. A failure is logged with the core's message and returns 9999.
                if (!OmegaSetupCore.VerifySelectComponent(g_opSelect, g_productSel, ref strMessage))
                {
                    log.Error(strMessage);
                    result = 9999;
                    return result;
                }

                // The default cluster name depends on the engine type. A Primary engine gets a
                // fixed name. A Secondary engine gets a unique pool name from a GUID in "N"
                // format, upper-cased, which is 32 hex digits with no dashes. Offload is left
                // empty.
                if (String.IsNullOrEmpty(GlobalVariables.g_ClusterName))
                {
                    if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
                    {
                        GlobalVariables.g_ClusterName = "Pelvatra Advanced Clustering";
                    }
                    else if (GlobalVariables.g_eOmegaServiceType == EngineType.Secondary)
                    {
                        GlobalVariables.g_ClusterName = "Secondary_Generator_Pool_" + Guid.NewGuid().ToString("N").ToUpper();
                    }
                }
                // When another generator is named and SQL is required, this machine joins it, so
                // it is not the first motor. The SQL settings are read from that machine's
                // registry key for the component being set up, with Omega's key as the fallback.
                if (!String.IsNullOrEmpty(GlobalVariables.g_OtherMotor) && GlobalVariables.g_bRequireSql)
                {
                    GlobalVariables.g_bFirstMotor = false;
                    string regPath = String.Empty;
                    if (GlobalVariables.g_bDoOmega)
                    {
                        regPath = @"Software\Pelvatra\PELVATRA_OMEGA";
                    }
                    else if (GlobalVariables.g_bDoAAM)
                    {
                        regPath = @"Software\Pelvatra\PELVATRA_ALERT_MECHANISM";
                    }
                    else if (GlobalVariables.g_bDoAOF)
                    {
                        regPath = @"Software\Pelvatra\PELVATRA_OMEGA_FORECASTER";
                    }
                    else
                    {
                        regPath = @"Software\Pelvatra\PELVATRA_OMEGA";
                    }
                    PelvatraCommon.SQLType otherSqlType = default(PelvatraCommon.SQLType);
                    PelvatraCommon.SQLMILogonOption? otherMILogonOption = null;
                    if (!Utilities.GetSqlSettingsByReg(regPath, ref otherSqlType, ref PelvatraSetupCommon.GlobalVariables.g_SqlServer, ref PelvatraSetupCommon.GlobalVariables.g_SqlDatabase,
                        ref otherMILogonOption, ref PelvatraSetupCommon.GlobalVariables.g_SqlLogon, ref PelvatraSetupCommon.GlobalVariables.g_SqlPassword,
                        ref PelvatraSetupCommon.GlobalVariables.g_TrustServerCertificate, ref PelvatraSetupCommon.GlobalVariables.g_Encrypt, ref PelvatraSetupCommon.GlobalVariables.g_ConnectionStringExtra,
                        GlobalVariables.g_OtherMotor))
                    {
                        log.FatalFormat("*** Could not determine SQL backend for Pooled Generator '{0}'", GlobalVariables.g_OtherMotor);
                        result = 9999;
                        return result;
                    }
                    // Joining requires the other machine to use SQL Server. If an MI logon option
                    // came back, the type becomes SQLAZURE, otherwise MsSQLServer, and marking the
                    // type as specified stops the SQLite default later on.
                    if (otherSqlType != PelvatraCommon.SQLType.SQLSERVER)
                    {
                        log.FatalFormat("Generator '{0}' does not use SQL Server. It cannot be promoted to Pelvatra Advanced Clustering", GlobalVariables.g_OtherMotor);
                        result = 9999;
                        return result;
                    }
                    PelvatraSetupCommon.GlobalVariables.g_SqlType = otherMILogonOption == null ? MySQLType.MsSQLServer : MySQLType.SQLAZURE;
                    g_bSqlTypeSpecified = true;
                }
                // The agreement is shown before the license file is even looked at. Declining here
                // returns 9999, unlike the 0 returned on the NGINX path. The file must be named,
                // must exist and must pass VerifyLicenseFile.
                if (GlobalVariables.IsLicenseRequired())
                {
                    if (!ShowSLA())
                    {
                        result = 9999;
                        return result;
                    }
                    if (String.IsNullOrEmpty(GlobalVariables.g_LicenseFileName))
                    {
                        log.Error("Missing argument '/license'");
                        result = 9999;
                        return result;
                    }
                    if (!File.Exists(GlobalVariables.g_LicenseFileName))
                    {
                        log.ErrorFormat("Could not find license file: {0}", GlobalVariables.g_LicenseFileName);
                        result = 9999;
                        return result;
                    }
                    if (!VerifyLicenseFile())
                    {
                        result = 9999;
                        return result;
                    }
                }
                OmegaSetupCore.TestRequireSql();
                String err;
                if (!TestSvcInstallBasic(out err))
                {
                    log.Error(err);
                    result = 9999;
                    return result;
                }
                // A component that needs a mother must have /mother: or MOTHER_ENGINE_MACHINE set.
                // The existence tests throw on failure, and those exceptions turn into 9999.
                if (TestRequireMother())
                {
                    if (String.IsNullOrEmpty(GlobalVariables.g_Mother))
                    {
                        log.Error("Missing argument '/mother:xxxxx'");
                        result = 9999;
                        return result;
                    }
                    else
                    {
                        try
                        {
                            if (GlobalVariables.g_bDoOmega)
                            {
                                EngineType otherMotorType = default(EngineType);
                                OmegaSetupCore.TestOmegaMotherExist(GlobalVariables.g_Mother, GlobalVariables.g_MotherAlias, GlobalVariables.Remote, GlobalVariables.UseHttp, out otherMotorType);
                                // A Secondary engine accepts only a Primary mother. An Offload
                                // engine accepts a Primary or Secondary mother and rejects another
                                // Offload.
                                if (GlobalVariables.g_eOmegaServiceType == EngineType.Secondary && otherMotorType != EngineType.Primary)
                                {
                                    log.ErrorFormat("Machine '{0}' is not a Mother Generator", Utilities.ComposeMotherAlias(GlobalVariables.g_Mother, GlobalVariables.g_MotherAlias));
                                    result = 9999;
                                    return result;
                                }
                                if (GlobalVariables.g_eOmegaServiceType == EngineType.Offload && otherMotorType == EngineType.Offload)
                                {
                                    log.ErrorFormat("Machine '{0}' is not a Mother or Secondary Generator", Utilities.ComposeMotherAlias(GlobalVariables.g_Mother, GlobalVariables.g_MotherAlias));
                                    result = 9999;
                                    return result;
                                }
                            }
                            else if (GlobalVariables.g_bDoAAM)
                            {
                                // For AAM, only the mother's existence is checked; no engine type
                                // is compared.
                                OmegaSetupCore.TestAAMMotherExist(GlobalVariables.g_Mother, GlobalVariables.g_MotherAlias, GlobalVariables.Remote, GlobalVariables.UseHttp);
                            }
                        }
                        catch (Exception exp)
                        {
                            log.Error(exp.ExceptionToString());
                            result = 9999;
                            return result;
                        }
                    }
                }
                if (!OmegaSetupCore.TestBasicPrerequisites(ref strMessage))
                {
                    log.Error(strMessage);
                    result = 9999;
                    return result;
                }
                // With no SQL switch, SQLite is used. File-based types store the database under
                // g_OmegaInstallPath, with a .db file for SQLite and .sdf for SqlServerCompact,
                // and set both g_SqlDatabase and g_Omega_Database. Server types need both a server
                // name and a database name.
                if (GlobalVariables.g_bRequireSql)
                {
                    if (!g_bSqlTypeSpecified)
                    {
                        GlobalVariables.g_SqlType = MySQLType.SQLITE;
                    }
                    if (GlobalVariables.g_SqlType == MySQLType.SQLITE)
                    {
                        GlobalVariables.g_SqlDatabase = GlobalVariables.g_Omega_Database = GlobalVariables.g_OmegaInstallPath + "\\PelvatraOmega.db";
                    }
                    else if (GlobalVariables.g_SqlType == MySQLType.SqlServerCompact)
                    {
                        GlobalVariables.g_SqlDatabase = GlobalVariables.g_Omega_Database = GlobalVariables.g_OmegaInstallPath + "\\PelvatraOmega.sdf";
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(GlobalVariables.g_SqlServer))
                        {
                            log.Error("Please specify SQL server");
                            result = 9999;
                            return result;
                        }
                        if (String.IsNullOrEmpty(GlobalVariables.g_SqlDatabase))
                        {
                            log.Error("Please specify SQL database");
                            result = 9999;
                            return result;
                        }
                        // Only the first motor checks collation and confirms the database holds no
                        // existing data, since a joining generator expects to share an existing
                        // database. A connection failure gets its own message, distinct from the
                        // data-already-present error.
                        if (GlobalVariables.g_bFirstMotor)
                        {
                            try
                            {
                                OmegaSetupCore.TestSqlCollation();
                            }
                            catch (Exception exp)
                            {
                                log.ErrorFormat(exp.ExceptionSimpleToString());
                                result = 9999;
                                return result;
                            }
                            try
                            {
                                if (OmegaSetupCore.TestSqlDatabaseUsed())
                                {
                                    log.ErrorFormat("SQL Database '{0}' contains Pelvatra Omega data already.\r\n\r\nDouble check to make sure not overwriting existing data.",
                                        GlobalVariables.g_SqlDatabase);
                                    result = 9999;
                                    return result;
                                }
                            }
                            catch (Exception exp)
                            {
                                log.ErrorFormat("Could not connect to SQL Database '{0}'. Exception:{1}\r\n\r\nDouble check to make sure SQL Server information is specified correctly.",
                                        GlobalVariables.g_SqlDatabase, exp.ExceptionSimpleToString());
                                result = 9999;
                                return result;
                            }
                        }
                        if (!OmegaSetupCore.TestSqlPrerequisites(ref strMessage))
                        {
                            log.Error(strMessage);
                            result = 9999;
                            return result;
                        }
                    }
                    // An engine alias on install means clustering, which cannot use a file-based
                    // database. The only exemption is a Secondary engine that is still the first
                    // motor.
                    if (GlobalVariables.g_operation == SetupOper.INSTALL && !String.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                    {
                        if (GlobalVariables.g_eOmegaServiceType != EngineType.Secondary || GlobalVariables.g_bFirstMotor != true)
                        {
                            if (GlobalVariables.g_SqlType == MySQLType.SqlServerCompact)
                            {
                                log.Fatal("Pelvatra Advanced Clustering is not supported using SQL Server Compact");
                                result = 9999;
                                return result;
                            }
                            if (GlobalVariables.g_SqlType == MySQLType.SQLITE)
                            {
                                log.Fatal("Pelvatra Advanced Clustering is not supported using SQLite");
                                result = 9999;
                                return result;
                            }
                        }
                    }
                    // Installing with SqlServerCompact requires the 4.0 runtime to be present
                    // already.
                    if (GlobalVariables.g_operation == SetupOper.INSTALL && GlobalVariables.g_SqlType == MySQLType.SqlServerCompact && !OmegaSetupCore.TestSqlCEV40Installed())
                    {
                        log.Fatal("SQL Server Compact 4.0 must be installed first. Run OTHERS\\SSCERuntime_x64-ENU.exe");
                        result = 9999;
                        return result;
                    }
                    // Any type not listed falls into the server branch together with MsSQLServer
                    // and SQLAZURE. Only one component's SQL test runs, chosen in the order Omega,
                    // AAM, AOF.
                    switch (GlobalVariables.g_SqlType)
                    {
                        case MySQLType.MsSQLServer:
                        case MySQLType.SQLAZURE:
                        default:
                            if (GlobalVariables.g_bDoOmega)
                            {
                                if (!OmegaSetupCore.TestOmegaSql(out strMessage))
                                {
                                    log.Error(strMessage);
                                    result = 9999;
                                    return result;
                                }
                            }
                            else if (GlobalVariables.g_bDoAAM)
                            {
                                if (!OmegaSetupCore.TestAAMSql(out strMessage))
                                {
                                    log.Error(strMessage);
                                    result = 9999;
                                    return result;
                                }
                            }
                            else if (GlobalVariables.g_bDoAOF)
                            {
                                if (!OmegaSetupCore.TestAOFSql(out strMessage))
                                {
                                    log.Error(strMessage);
                                    result = 9999;
                                    return result;
                                }
                            }
                            break;
                        case MySQLType.SqlServerCompact:
                        case MySQLType.SQLITE:
                            if (GlobalVariables.g_operation == SetupOper.INSTALL && !String.IsNullOrEmpty(GlobalVariables.g_EngineAlias) && !GlobalVariables.g_relaxRequirement)
                            {
                                if (GlobalVariables.g_eOmegaServiceType != EngineType.Secondary || GlobalVariables.g_bFirstMotor != true)
                                {
                                    if (GlobalVariables.g_SqlType == MySQLType.SqlServerCompact)
                                    {
                                        log.Error("Pelvatra Advanced Clustering is not supported using SQL Server Compact");
                                        result = 9999;
                                        return result;
                                    }
                                    if (GlobalVariables.g_SqlType == MySQLType.SQLITE)
                                    {
                                        log.Error("Pelvatra Advanced Clustering is not supported using SQLite");
                                        result = 9999;
                                        return result;
                                    }
                                }
                            }
                            break;
                    }
                }
                // Only the install operation reaches this point; upgrade and uninstall returned
                // earlier.
                result = Install();
            }
            catch (Exception exp)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
                result = 9999;
                return result;
            }
            finally
            {
                // Runs on every return, including the early ones. It releases the mutex only if
                // this run owns it, then either opens the log file through the shell or logs its
                // path.
                if (setupMutex != null)
                {
                    setupMutex.ReleaseMutex();
                }
                string logFilePath = Utilities.GetLogFilePath();
                if (File.Exists(logFilePath))
                {
                    if (g_bShowLog)
                    {
                        Process.Start(new ProcessStartInfo(logFilePath) { UseShellExecute = true });
                    }
                    else
                    {
                        log.InfoFormat("Please review detail in log: {0}", logFilePath);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes database progress text to the log at Info level.
        /// </summary>
        private static void UpdateDatabaseMessage(string message)
        {
            log.Info(message);
        }
        /// <summary>
        /// Installs according to the g_bDo* flags. Omega takes precedence: when g_bDoOmega is set,
        /// only InstallOmega runs, and the browser step follows for a Primary engine. If Omega is
        /// already installed and not selected, a warning is logged and AAM and AOF are skipped;
        /// otherwise AAM and AOF are handled independently. The result is 0, or 1 after any
        /// exception, with a MyUserException logged by its message alone.
        /// </summary>
        public static int Install()
        {
            try
            {
                if (GlobalVariables.g_bDoOmega)
                {
                    OmegaSetupCore.InstallOmega();
                    if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
                    {
                        LaunchBrowser();
                    }
                }
                else if (GlobalVariables.g_bOmegaInstalled)
                {
                    log.WarnFormat("{0} is already installed on Generator: {1}", "Pelvatra Omega", GlobalVariables.EngineName);
                }
                else
                {
                    if (GlobalVariables.g_bDoAAM)
                    {
                        OmegaSetupCore.InstallAAM();
                    }
                    else if (GlobalVariables.g_bAAMInstalled)
                    {
                        log.WarnFormat("{0} is already installed on Generator: {1}", "Pelvatra Alert Mechanism", GlobalVariables.EngineName);
                    }
                    if (GlobalVariables.g_bDoAOF)
                    {
                        OmegaSetupCore.InstallAOF();
                    }
                    else if (GlobalVariables.g_bAOFInstalled)
                    {
                        log.WarnFormat("{0} is already installed on Generator: {1}", "Pelvatra Forecaster", GlobalVariables.EngineName);
                    }
                }
                return 0;
            }
            catch (PelvatraCommon.MyUserException exp)
            {
                log.Error(exp.Message);
            }
            catch (Exception exp)
            {
                log.ErrorFormat("Could not install {0} at machine {1}. Exception: {2}", "Pelvatra Omega", Environment.MachineName, exp.ExceptionToString());
            }
            return 1;
        }
        /// <summary>
        /// Mirrors Install for upgrades, with the same InstallOmega, InstallAAM and InstallAOF
        /// calls. When Omega is not selected and not installed, only a warning is logged and AAM
        /// and AOF are not touched. When it is installed, each selected add-on is processed. The
        /// result is 0, or 1 after any exception.
        /// </summary>
        public static int Upgrade()
        {
            try
            {
                if (GlobalVariables.g_bDoOmega)
                {
                    OmegaSetupCore.InstallOmega();
                }
                else if (!GlobalVariables.g_bOmegaInstalled)
                {
                    log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Omega", GlobalVariables.EngineName);
                }
                else
                {
                    if (GlobalVariables.g_bDoAAM)
                    {
                        OmegaSetupCore.InstallAAM();
                    }
                    else if (!GlobalVariables.g_bAAMInstalled)
                    {
                        log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Alert Mechanism", GlobalVariables.EngineName);
                    }
                    if (GlobalVariables.g_bDoAOF)
                    {
                        OmegaSetupCore.InstallAOF();
                    }
                    else if (!GlobalVariables.g_bAOFInstalled)
                    {
                        log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Forecaster", GlobalVariables.EngineName);
                    }
                }
                return 0;
            }
            catch (PelvatraCommon.MyUserException exp)
            {
                log.Error(exp.Message);
            }
            catch (Exception exp)
            {
                log.ErrorFormat("Could not upgrade {0} at machine {1}. Exception: {2}", "Pelvatra Omega", Environment.MachineName, exp.ExceptionToString());
            }
            return 1;
        }
        public static int Uninstall()
        {
            try
            {
                // With nothing selected, the method only warns and still returns 0.
                if (!GlobalVariables.g_bDoOmega
                    && !GlobalVariables.g_bDoAAM
                    && !GlobalVariables.g_bDoAOF)
                {
                    log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Omega", GlobalVariables.EngineName);
                }
                else if (GlobalVariables.g_bDoOmega)
                {
                    OmegaSetupCore.UninstallOmega();
                }
                else
                {
                    // AOF is removed before AAM. Each of them is warned about only when it is
                    // neither selected nor installed.
                    if (GlobalVariables.g_bDoAOF)
                    {
                        OmegaSetupCore.UninstallAOF();
                    }
                    else if (!GlobalVariables.g_bAOFInstalled)
                    {
                        log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Forecaster", GlobalVariables.EngineName);
                    }
                    if (GlobalVariables.g_bDoAAM)
                    {
                        OmegaSetupCore.UninstallAAM();
                    }
                    else if (!GlobalVariables.g_bAAMInstalled)
                    {
                        log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Alert Mechanism", GlobalVariables.EngineName);
                    }
                }
                return 0;
            }
            catch (PelvatraCommon.MyUserException exp)
            {
                log.Error(exp.Message);
            }
            catch (Exception exp)
            {
                log.ErrorFormat("Failed to uninstall {0} service. Exception: {1}", GlobalVariables.OmegaServiceDisplayName, exp.ExceptionToString());
            }
            finally
            {
                // PostUninstall runs after every uninstall attempt, whether it succeeded, failed
                // or removed nothing.
                OmegaSetupCore.PostUninstall();
            }
            return 1;
        }
    }
}
