/*
 * Keeps the installer's state in public static fields that the parsing, checks and install steps
 * share, and derives names and locations from them on demand. Service names, display names, mother
 * shares and database locations are computed on every read. They follow whatever alias, service
 * types, SQL type and install paths are current at that moment, so reading them early gives
 * defaults or the shared SQL database. A file database can only be found once ConfigureInstallPath
 * has stored the product folders. Nullable flags keep an option that was never given apart from
 * false, and their properties read both as false.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using AAMCommon;
using AOFCommon;
using PelvatraCommon;
using PelvatraOmegaCommon;
using PelvatraOmegaRTInfo;
using PelvatraSetupCommon;
using PelvatraWin32APIHelper;

namespace CalneNia
{
    /// <summary>
    /// Setup state. The fields the setup helpers also use are inherited from
    /// PelvatraSetupCommon.GlobalVariables.
    /// </summary>
    public class GlobalVariables : PelvatraSetupCommon.GlobalVariables
    {
        /// <summary>
        /// The products /product: names, in ComponentIndex order.
        /// </summary>
        public static string[] g_InstallComponents = new string[]
        {
            "Pelvatra Omega",
            "Pelvatra Omega Secondary Generator",
            "Pelvatra Omega Offload Generator",
            "Pelvatra Alert Mechanism",
            "Pelvatra Alert Mechanism Secondary Generator",
            "Pelvatra Alert Mechanism Offload Generator",
            "Pelvatra Forecaster"
        };

        /// <summary>
        /// These are defaults that hold until the command line or a setup step changes them.
        /// g_bCleanDatabase and g_bFirstMotor start true, and every other flag in this group starts
        /// false.
        /// </summary>
        public static SetupOper g_operation = SetupOper.INSTALL;
        public static bool g_bRunACL = false;
        public static bool g_bUninstallOnly = false;
        public static bool g_bSingleUpgrade = false;
        public static bool g_forceUpgradeAllEngine = false;
        public static bool g_relaxRequirement = false;
        public static bool g_bDR = false;
        public static bool g_bCleanDatabase = true;
        public static bool g_bFirstMotor = true;
        public static bool g_bRequireSql = false;
        public static string g_ParentPath = null;
        public static string g_InstallPath = null;

        /// <summary>
        /// Which products this run handles. VerifySelectComponent only ever sets these to true, and
        /// TestBasicPrerequisites picks the input folders it expects from them.
        /// </summary>
        public static bool g_bDoOmega = false;
        public static bool g_bDoAAM = false;
        public static bool g_bDoAOF = false;
        public static bool g_bOmegaInstalled = false;
        public static bool g_bAAMInstalled = false;
        public static bool g_bAOFInstalled = false;
        public static bool g_bNGINXInstalled = false;
        public static bool g_bUseNGINX = true;
        public static string g_OmegaVersion = null;
        public static string g_AAMVersion = null;
        public static string g_AOFVersion = null;
        public static string g_AAMInstallPath = null;
        public static string g_AOFInstallPath = null;

        /// <summary>
        /// The Omega and AAM name getters below switch on these, so they must be set before any
        /// service name is read. VerifySelectComponent sets the AAM and AOF types for a standalone
        /// install and leaves g_eOmegaServiceType as it is.
        /// </summary>
        public static EngineType g_eOmegaServiceType = EngineType.Primary;
        public static AAMServiceType g_eAAMServiceType = AAMServiceType.AAMService;
        public static AOFServiceType g_eAOFServiceType = AOFServiceType.AOFService;

        public static string g_ClusterName = null;
        public static string g_UsedDaughterClusterName = null;
        public static List<string> g_UsedDaughterClusters = null;
        public static string g_OtherMotor = null;
        public static string g_Mother = null;
        public static string g_MotherAlias = null;
        /// <summary>
        /// Null means the option was not given. Remote, UseHttp and UseHttps read null the same as
        /// false.
        /// </summary>
        public static bool? g_bRemote = null;
        public static bool? g_bUseHttp = null;
        public static bool? g_bUseHttps = null;
        public static int g_HttpPort = 6100;
        public static int g_SSLPort = 6101;

        /// <summary>
        /// Used only when g_bUseLocalServiceAccount is false. GetDomainUsersShareACE then grants a
        /// non-empty g_ServiceAcct full control on the shares, adding a trailing $ for a gMSA.
        /// </summary>
        public static string g_ServiceAcct = null;
        public static string g_ServicePassword = null;
        public static bool g_bUseGMSA = false;
        public static bool g_bUseLocalServiceAccount = true;

        /// <summary>
        /// These are per-product overrides. When one is empty, its Get*Database method falls back
        /// to a file database in the product folder or to the shared g_SqlDatabase.
        /// </summary>
        public static string g_Omega_Database = null;
        public static string g_SIEM_Database = null;
        public static string g_AAM_Database = null;
        public static string g_AOF_Database = null;
        public static SQLDbCfgInfo g_AAM_SQLDbCfgInfo = null;
        public static SQLDbCfgInfo g_AOF_SQLDbCfgInfo = null;

        /// <summary>
        /// IsLicenseRequired returns the negation of this flag, so a Lite install needs no license
        /// file.
        /// </summary>
        public static bool g_bLiteLicense = false;
        public static string g_LicenseFileName = null;
        public static RTInfo g_rt = null;
        public static string g_rt_value = null;
        /// <summary>
        /// Starts as an empty list rather than null, so it can be added to and enumerated without a
        /// check.
        /// </summary>
        public static List<string> g_licensed_products = new List<string>();
        public static string g_LicenseContact = null;
        public static string g_LicenseEmail = null;
        /// <summary>
        /// Who the Lite license is made out to: the user running setup.
        /// </summary>
        public static RTAccount g_LiteRequest = new RTAccount { company = Environment.UserDomainName, contact = Environment.UserName };

        public static string g_GoogleAPIKey = null;
        public static string g_OtherAppDomainMsg = null;
        public static int g_OrgProgessPer = 0;
        public static int g_BaseProgressPer = 0;
        public static int g_TotalComponentsToInstall = 3;

        public static string ProductName
        {
            // Read from the AssemblyProductAttribute of the assembly holding this code. That
            // attribute must be present: without it GetCustomAttribute returns null and reading
            // Product throws.
            get { return Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>().Product; }
        }

        public static string ProductVersion
        {
            // Unlike ProductName, this reads the entry assembly, the executable that started the
            // process. The two can therefore come from different assemblies when this code is
            // loaded by another program.
            get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); }
        }

        public static string EngineName
        {
            // The alias wins when it is set. With no alias, on a machine named SRV01 the engine
            // name is SRV01.
            get { return string.IsNullOrEmpty(g_EngineAlias) ? Environment.MachineName : g_EngineAlias; }
        }

        public static string InputPath
        {
            // With no input path given, the product folders are looked for beside the running
            // assembly.
            get { return string.IsNullOrEmpty(g_InputPath) ? Utilities.GetCurrentAssemblyDirectory() : g_InputPath; }
        }

        /// <summary>
        /// Comparing the nullable flag with true turns both null and false into false.
        /// </summary>
        public static bool Remote { get { return g_bRemote == true; } }
        public static bool UseHttp { get { return g_bUseHttp == true; } }
        public static bool UseHttps { get { return g_bUseHttps == true; } }
        public static int HttpPort { get { return g_HttpPort; } }
        public static int SSLPort { get { return g_SSLPort; } }

        /// <summary>
        /// The location this engine is filed under: the city found by IP2Location, else NYC.
        /// </summary>
        public static string ComputerLocation
        {
            // Once the location is determined the city is upper-cased, so Boston becomes BOSTON,
            // and g_Computer_City must then be non-null. Until then the fixed NYC is returned.
            get { return g_GeoLocationDetermined ? g_Computer_City.ToUpper() : "NYC"; }
        }

        #region Omega
        public static string OmegaServiceName
        {
            get
            {
                // Secondary and Offload engines get their own service base name, while Primary and
                // any other type use the plain one. The engine alias goes along with the base name
                // to build the final name.
                switch (g_eOmegaServiceType)
                {
                    case EngineType.Secondary:
                        return Utilities.GetServiceInternalString("PelvatraSecondaryGeneratorService", g_EngineAlias);
                    case EngineType.Offload:
                        return Utilities.GetServiceInternalString("PelvatraOffloadGeneratorService", g_EngineAlias);
                    default:
                        return Utilities.GetServiceInternalString("PelvatraOmegaService", g_EngineAlias);
                }
            }
        }

        public static string OmegaServiceDisplayName
        {
            get
            {
                switch (g_eOmegaServiceType)
                {
                    case EngineType.Secondary:
                        return Utilities.GetServiceDisplayString("Pelvatra Omega Secondary Generator", g_EngineAlias);
                    case EngineType.Offload:
                        return Utilities.GetServiceDisplayString("Pelvatra Omega Offload Generator", g_EngineAlias);
                    default:
                        return Utilities.GetServiceDisplayString("Pelvatra Omega", g_EngineAlias);
                }
            }
        }

        public static string OmegaServiceDescription
        {
            get { return "Monitors systems, runs rules and serves the Pelvatra Omega web interface"; }
        }

        public static string OmegaProcess
        {
            get { return "PelvatraOmegaMain.exe"; }
        }

        /// <summary>
        /// The mother as the service configuration names it: mother[@alias].
        /// </summary>
        public static string OmegaMother
        {
            get { return Utilities.ComposeMotherAlias(g_Mother, g_MotherAlias); }
        }

        public static string OmegaMotherUrl
        {
            get { return string.Format("{0}://{1}:{2}", UseHttps ? "https" : "http", g_Mother, HttpPort); }
        }

        public static string OmegaMotherShare
        {
            get { return GetMotherShare("PelvatraOmega"); }
        }

        public static string GetOmegaDatabase()
        {
            return string.IsNullOrEmpty(g_Omega_Database) ? g_SqlDatabase : g_Omega_Database;
        }

        /// <summary>
        /// SQL Server keeps SIEM in the Omega database; the file databases have their own.
        /// </summary>
        public static string GetSIEMDatabase()
        {
            // The lookup order is: the explicit override, then the SIEM file in g_OmegaInstallPath
            // for SQLite or SQL Server Compact, then the Omega database. With SQLite and
            // D:\Apps\OMEGA the result is D:\Apps\OMEGA\PelvatraSIEMComplete.db. On SQL Server it
            // is whatever GetOmegaDatabase returns.
            if (!string.IsNullOrEmpty(g_SIEM_Database))
                return g_SIEM_Database;
            return GetFileDatabase(g_OmegaInstallPath, "PelvatraSIEMComplete") ?? GetOmegaDatabase();
        }

        public static Configuration GetOmegaSvcConfiguration(string installPath)
        {
            // Opens the named config file inside the given install folder, not this process's own
            // configuration.
            return Utilities.GetExternalConfiguration(Path.Combine(installPath, "PelvatraOmegaSvc.exe.config"));
        }

        public static Configuration GetOmegaSvcMainConfiguration(string installPath)
        {
            // The file name follows OmegaProcess, so renaming that process also changes which
            // config file is opened here.
            return Utilities.GetExternalConfiguration(Path.Combine(installPath, OmegaProcess + ".config"));
        }

        public static Configuration GetPelvatraServiceWrapperConfiguration(string installPath)
        {
            return Utilities.GetExternalConfiguration(Path.Combine(installPath, "PelvatraServiceWrapper.exe.config"));
        }
        #endregion

        #region Alert Mechanism
        public static string AAMServiceName
        {
            get { return GetAAMServiceName(g_EngineAlias); }
        }

        public static string AAMServiceDisplayName
        {
            get { return GetAAMServiceDisplayName(g_EngineAlias); }
        }

        public static string AAMServiceDescription
        {
            get { return "Sends the alerts of Pelvatra Omega"; }
        }

        public static string AAMServiceProcess
        {
            get { return "AAMSvc.exe"; }
        }

        public static string AAMMotherShare
        {
            get { return GetMotherShare("PelvatraAlertMechanism"); }
        }

        /// <summary>
        /// The service of the current AAM type for an engine; the plain name for this machine.
        /// </summary>
        public static string GetAAMServiceName(string engine)
        {
            // AlertListener and AlertSender get their own base names; AAMService,
            // StandaloneAAMService and any other type fall to the plain one. Because the choice
            // reads g_eAAMServiceType, every engine passed in gets the name for the current type.
            switch (g_eAAMServiceType)
            {
                case AAMServiceType.AlertListener:
                    return Utilities.GetServiceInternalString("PelvatraAlertListenerService", engine);
                case AAMServiceType.AlertSender:
                    return Utilities.GetServiceInternalString("PelvatraAlertSenderService", engine);
                default:
                    return Utilities.GetServiceInternalString("PelvatraAlertMechanismService", engine);
            }
        }

        public static string GetAAMServiceDisplayName(string engine)
        {
            switch (g_eAAMServiceType)
            {
                case AAMServiceType.AlertListener:
                    return Utilities.GetServiceDisplayString("Pelvatra Alert Listener", engine);
                case AAMServiceType.AlertSender:
                    return Utilities.GetServiceDisplayString("Pelvatra Alert Sender", engine);
                default:
                    return Utilities.GetServiceDisplayString("Pelvatra Alert Mechanism", engine);
            }
        }

        public static string GetAAMDatabase()
        {
            if (!string.IsNullOrEmpty(g_AAM_Database))
                return g_AAM_Database;
            // Uses the same fallback as GetSIEMDatabase, but its last step is the shared
            // g_SqlDatabase. While g_AAMInstallPath is still null even a SQLite install gets
            // g_SqlDatabase, because GetFileDatabase returns null for an empty path.
            return GetFileDatabase(g_AAMInstallPath, "AAM") ?? g_SqlDatabase;
        }

        public static Configuration GetAAMSvcConfiguration(string installPath)
        {
            return Utilities.GetExternalConfiguration(Path.Combine(installPath, AAMServiceProcess + ".config"));
        }

        public static Configuration GetAAMSvcMainConfiguration(string installPath)
        {
            return Utilities.GetExternalConfiguration(Path.Combine(installPath, "PelvatraOmegaAAM.exe.config"));
        }

        public static Configuration GetAAMMailSvcConfiguration(string installPath)
        {
            return Utilities.GetExternalConfiguration(Path.Combine(installPath, "AAMMailSvc.exe.config"));
        }

        public static Configuration GetAAMSMSSvcConfiguration(string installPath)
        {
            return Utilities.GetExternalConfiguration(Path.Combine(installPath, "AAMSMSSvc.exe.config"));
        }
        #endregion

        #region Forecaster
        public static string AOFServiceName
        {
            get { return Utilities.GetServiceInternalString("AOF", g_EngineAlias); }
        }

        public static string AOFServiceDisplayName
        {
            get { return Utilities.GetServiceDisplayString("Pelvatra Forecaster", g_EngineAlias); }
        }

        public static string AOFMotherShare
        {
            get { return GetMotherShare("PelvatraForecaster"); }
        }

        public static string GetAOFDatabase()
        {
            if (!string.IsNullOrEmpty(g_AOF_Database))
                return g_AOF_Database;
            // Uses the same fallback order as GetAAMDatabase, with g_AOFInstallPath and the AOF
            // file name.
            return GetFileDatabase(g_AOFInstallPath, "AOF") ?? g_SqlDatabase;
        }

        public static Configuration GetAOFSvcConfiguration(string installPath)
        {
            return Utilities.GetExternalConfiguration(Path.Combine(installPath, "AOFSvc.exe.config"));
        }

        public static Configuration GetAOFSvcMainConfiguration(string installPath)
        {
            return Utilities.GetExternalConfiguration(Path.Combine(installPath, "AOFMain.exe.config"));
        }
        #endregion

        /// <summary>
        /// The schema of the product's tables on SQL Server.
        /// </summary>
        public static string GetDBSchema()
        {
            // Fixed for every install. TestSqlDatabaseUsed passes it when looking for the license
            // table.
            return "dbo";
        }

        /// <summary>
        /// A license file is needed unless the Lite edition is installed.
        /// </summary>
        public static bool IsLicenseRequired()
        {
            return !g_bLiteLicense;
        }

        /// <summary>
        /// Throws MyUserException unless acct (Domain\Account) is a group managed service account
        /// of this machine's domain.
        /// </summary>
        public static void TestGMSA(string acct)
        {
            try
            {
                // Splitting CORP\svc gives CORP and svc. A name without a backslash throws, and
                // when there are several backslashes only the first two parts are used.
                string[] values = acct.Split('\\');
                if (values.Length < 2) throw new MyUserException("GMSA account must be in format of Domain\\Account");

                string domainName = NetUtil.GetMachineNetBiosDomain();
                // The domain part must match this machine's NetBIOS domain, compared without
                // regard to case.
                if (string.Compare(values[0], domainName, true) != 0) throw new MyUserException("Domain in account '{0}' does not match machine associated domain '{1}'", values[0], domainName);

                // Runs Test-ADServiceAccount in a fresh PowerShell runspace, passing the account
                // name alone as Identity. The cmdlet comes from the ActiveDirectory module, which
                // this machine must have.
                using (Runspace rs = RunspaceFactory.CreateRunspace())
                {
                    rs.Open();
                    Pipeline pipeline = rs.CreatePipeline();
                    Command command = new Command("Test-ADServiceAccount");
                    command.Parameters.Add("Identity", values[1]);
                    pipeline.Commands.Add(command);
                    // Returns on the first output whose text is true in any case. No such output,
                    // including no output at all, means the account is not a gMSA.
                    foreach (PSObject ps in pipeline.Invoke())
                    {
                        if (string.Compare(ps.ToString(), "true", true) == 0)
                            return;
                    }
                    throw new MyUserException("Account '{0}' is not a GMSA account", acct);
                }
            }
            catch (Exception ex)
            {
                // Every exception from the block, including the MyUserException thrown above,
                // reaches the caller as a "Failed to test" MyUserException that carries the inner
                // message.
                throw new MyUserException("Failed to test GMSA accounts ({0})", ex.ExceptionSimpleToString());
            }
        }

        /// <summary>
        /// A mother's share of a product: \\mother\share, or \\mother\share@alias.
        /// </summary>
        private static string GetMotherShare(string share)
        {
            return string.Format(@"\\{0}\{1}", g_Mother, Utilities.GetMotorShare(g_MotherAlias, g_Mother, share));
        }

        /// <summary>
        /// The database file of a product folder for SQLite (.db) and SQL Server Compact (.sdf);
        /// null for SQL Server.
        /// </summary>
        private static string GetFileDatabase(string installPath, string name)
        {
            // A null or empty install path gives null, so callers fall back to a SQL database. SQL
            // Server, or any type other than the two file types, also gives null.
            if (string.IsNullOrEmpty(installPath))
                return null;
            if (g_SqlType == MySQLType.SQLITE)
                return Path.Combine(installPath, name + ".db");
            if (g_SqlType == MySQLType.SqlServerCompact)
                return Path.Combine(installPath, name + ".sdf");
            return null;
        }
    }
}
