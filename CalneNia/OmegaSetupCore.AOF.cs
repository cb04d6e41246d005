/*
 * Installs, upgrades and uninstalls the Pelvatra Forecaster engine on this machine, and pushes
 * upgrades to the other engines listed in the database. InstallAOF is the main path. It builds the
 * file list and sets up the database backend through InitializeAOFCOPIA. When running as a
 * standalone service, it then upgrades remote engines through UpgradeAOF. After that it copies
 * files, writes configuration, prepares the database and installs or restarts the Windows service.
 * Every method reads and writes shared state in GlobalVariables, so the SQL type, service type,
 * operation and installed flag must be set before any of them runs. UninstallAOF reverses an
 * install by removing the service, the engine's row, the product entries, the share and the
 * install folder.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using PelvatraCommon;
using AAMCommon;
using System.Threading;
using log4net;
using System.IO;
using PelvatraSetupCommon;
using PelvatraWin32APIHelper;
using RalriTor;
using PelvatraPrerequisiteXml;
using PelvatraPrerequisiteTest;
using PelvatraOmegaCommon;
using CAL_DAL;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// Share name for the local engine: "PelvatraForecaster" when no alias is set, otherwise
        /// whatever Utilities.GetMotorShare derives from the alias and this machine's name, with
        /// "PelvatraForecaster" passed as the base name. Install and uninstall both call this, so
        /// they create and delete the same share only while the alias is unchanged between them.
        /// </summary>
        private static string GetAOFShare()
        {
            return string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) ? "PelvatraForecaster" : Utilities.GetMotorShare(GlobalVariables.g_EngineAlias, Environment.MachineName, "PelvatraForecaster");
        }

        /// <summary>
        ///     Upgrade the copy of Pelvatra Forecaster Engine running on a remote machine
        /// </summary>
        /// <param name="motorName">Internal name of the motor</param>
        /// <param name="machine">IPAddress or NETBIOS name to remote machine</param>
        /// <param name="home_path">Path to the engine home directory</param>
        /// <param name="share">The share folder name</param>
        /// <param name="commonFiles">List of files under common folder</param>
        private static bool UpgradeAOF(string motorName, string machine, string home_path, string share, List<string> commonFiles)
        {
            // Returns false instead of throwing, whether the service fails to stop or any later
            // step throws. Failures are shown to the user here, so the caller's loop can go on to
            // the next engine.
            try
            {
                string aofServiceInternalName;
                string aofServiceDescription;

                // Picks the argument used to name the remote service. If no machine is given, the
                // motor name doubles as the machine and the argument is empty. If the motor name
                // equals the machine name, ignoring case, the argument is also empty. Otherwise it
                // is the motor name. For example, motor "SRV01" on machine "srv01" passes an empty
                // argument, while motor "East" on "SRV01" passes "East".
                if (string.IsNullOrEmpty(machine))
                {
                    machine = motorName;
                    aofServiceInternalName = string.Empty;
                }
                else if (string.Compare(machine, motorName, true) == 0)
                    aofServiceInternalName = string.Empty;
                else
                    aofServiceInternalName = motorName;

                // The original argument is kept because aofServiceInternalName is overwritten on
                // the next line. The display string must be built from the same argument, not from
                // the derived internal name.
                string aofServiceInternalNameArg = aofServiceInternalName;
                aofServiceInternalName = Utilities.GetServiceInternalString("AOF", aofServiceInternalNameArg);
                aofServiceDescription = Utilities.GetServiceDisplayString("Pelvatra Forecaster", aofServiceInternalNameArg);

                // Only the standalone service type runs a Windows service on the remote machine.
                // For other types only the files are replaced and no service is stopped or
                // started.
                if (GlobalVariables.g_eAOFServiceType == AOFCommon.AOFServiceType.StandaloneAOFService)
                {
                    GlobalVariables.g_fnShowProgress?.Invoke(1, "Stopping Windows service '" + aofServiceDescription + "' at " + machine);

                    log.InfoFormat("Stopping {0} service at machine {1}...", aofServiceDescription, machine);

                    try
                    {
                        // The pause after stopping gives the service process time to release its
                        // files before they are overwritten below.
                        ServiceInstaller.StopService(machine, aofServiceInternalName);
                        Thread.Sleep(Constants.PauseAfterServiceStopped);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Could not stop service {0} at machine '{1}' ({2})", aofServiceInternalName, machine,
                           ex.ExceptionToString());
                        GlobalVariables.g_fnDisplayMessage("Could not stop service {0} at machine '{1}'", aofServiceInternalName, machine);
                        // Returns before any file is touched, so a service that cannot be stopped
                        // leaves the remote installation unchanged.
                        return false;
                    }

                    GlobalVariables.g_fnShowProgress?.Invoke(10, "Stopped Windows service '" + aofServiceDescription + "'");

                    log.InfoFormat("Successfully stopped {0} at machine {1}", aofServiceDescription, machine);
                }

                // The share path may come back empty, in which case the default
                // "PelvatraForecaster" share on the target machine is used. For example, machine
                // "SRV01" gives \\SRV01\PelvatraForecaster\. The trailing backslash is added in
                // both branches because later steps combine file names onto this path.
                var  path = Utilities.GetRemoteEngineShare(motorName, machine, home_path, share, "PelvatraForecaster");
                if (string.IsNullOrEmpty(path))
                {
                    path = string.Format(@"\\{0}\{1}\", machine, "PelvatraForecaster");
                }
                else
                    path = path + @"\";

                // Run on the remote target path before the copy, matching the same call on the
                // local install path in InstallAOF.
                MyDbModelStore.RemoveEdmx(path);

                #region Delete old diagnotic file if exists (2.2.6002)

                try
                {
                    // File.Delete does not throw for a file that is already absent. The empty
                    // catch also absorbs access or path errors, so a leftover file never stops the
                    // upgrade.
                    File.Delete(Path.Combine(path, "package.patch"));
                }
                catch
                {
                    //ignore if failed
                }
                #endregion
                // Copies the engine files plus the shared common files at the version held in
                // g_AOFVersion into the remote folder. Any exception from here on reaches the
                // outer catch and makes the method return false.
                OmegaSetupHelper.CopyProductFiles("AOF", path, commonFiles, GlobalVariables.g_AOFVersion);

                var wrongMicrosoftIdentityClientDll = Path.Combine(path, "Microsoft.Identity.Client.dll");
                // Removes this DLL from the target folder if the copy left one there. A failed
                // delete is ignored and the upgrade continues.
                if (File.Exists(wrongMicrosoftIdentityClientDll))
                {
                    try
                    {
                        File.Delete(wrongMicrosoftIdentityClientDll);
                    }
                    catch
                    {
                        //if failed, ignore
                    }
                }

                if (GlobalVariables.g_eAOFServiceType == AOFCommon.AOFServiceType.StandaloneAOFService)
                {
                    // Restarts the service stopped earlier. If the start throws, the files are
                    // already replaced, and the outer catch reports the error and returns false.
                    ServiceInstaller.StartService(machine, aofServiceInternalName);
                    GlobalVariables.g_fnShowProgress?.Invoke(100, "Started Windows service '" + aofServiceDescription + "' at " + machine);
                }
            }
            catch (Exception ex)
            {
                // The error callback is null-conditional, so with no callback set, the failure is
                // only visible through the false return.
                GlobalVariables.g_fnShowErrorMessage?.Invoke("Could not install {0} service at machine {1}. Exception: {2}", "Pelvatra Forecaster", machine, ex.ExceptionToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets up the data access layer for the forecaster database, and for the standalone
        /// service also the pooled generator database, using the same connection parameters. It
        /// must run before any GetDbContext call. It throws ApplicationException when the
        /// forecaster backend cannot be initialized.
        /// </summary>
        private static void InitializeAOFCOPIA()
        {
            // The flag is set before any Initialize call below, so it is already in force for
            // every data context created afterwards.
            DbConfigurationUsingModelStore.bDisabled = true;

            bool ret;
            string param;
            // Each setting comes from g_AOF_SQLDbCfgInfo when that object exists, and otherwise
            // falls back to the global SQL setting of the same meaning.
            string aof_sql_server = GlobalVariables.g_AOF_SQLDbCfgInfo == null ? GlobalVariables.g_SqlServer : GlobalVariables.g_AOF_SQLDbCfgInfo.SqlServer;
            string aof_sql_database = GlobalVariables.g_AOF_SQLDbCfgInfo == null ? GlobalVariables.GetAOFDatabase() : GlobalVariables.g_AOF_SQLDbCfgInfo.SqlDatabase;
            string aof_sql_logon = GlobalVariables.g_AOF_SQLDbCfgInfo == null ? GlobalVariables.g_SqlLogon : GlobalVariables.g_AOF_SQLDbCfgInfo.SqlLogon;
            string aof_sql_password = GlobalVariables.g_AOF_SQLDbCfgInfo == null ? GlobalVariables.g_SqlPassword : GlobalVariables.g_AOF_SQLDbCfgInfo.SqlPassword;
            bool aof_sql_TrustServerCertificate = GlobalVariables.g_AOF_SQLDbCfgInfo == null ? GlobalVariables.g_TrustServerCertificate : GlobalVariables.g_AOF_SQLDbCfgInfo.TrustServerCertificate;
            bool aof_sql_Encrypt = GlobalVariables.g_AOF_SQLDbCfgInfo == null ? GlobalVariables.g_Encrypt : GlobalVariables.g_AOF_SQLDbCfgInfo.Encrypt;
            // Null when there is no dedicated configuration or it has no logon option. Otherwise
            // the enum's description string is passed on to the JSON builder.
            string aof_sql_LogonOption = GlobalVariables.g_AOF_SQLDbCfgInfo == null || !GlobalVariables.g_AOF_SQLDbCfgInfo.LogonOption.HasValue ? null : Utilities.GetEnumDescription<SQLMILogonOption>(GlobalVariables.g_AOF_SQLDbCfgInfo.LogonOption.Value);
            log.InfoFormat("Pelvatra Forecaster Database: {0}", GlobalVariables.GetAAMDatabase());

            // An unrecognised SQL type falls into the default label shared with MsSQLServer, so it
            // is treated as SQL Server.
            switch (GlobalVariables.g_SqlType)
            {
                case MySQLType.MsSQLServer:
                default:
                    {
                        param = AOF_DAL.AOF_COPIA.GetSqlServerJson(aof_sql_server, aof_sql_database, aof_sql_LogonOption, aof_sql_logon, aof_sql_password, aof_sql_TrustServerCertificate, aof_sql_Encrypt);
                        ret = AOF_DAL.AOF_COPIA.Initialize(AOF_DAL.AOF_DBType.SQLSERVER, param, GlobalVariables.g_ConnectionStringExtra);
                        // The pooled generator context is set up only for the standalone service,
                        // which is the only mode in which InstallAOF and UninstallAOF query
                        // omegamotors.
                        if (GlobalVariables.g_eAOFServiceType == AOFCommon.AOFServiceType.StandaloneAOFService)
                            PelvatraGSO_DAL.PelvatraGSO_COPIA.Initialize(PelvatraGSO_DAL.PelvatraGSO_DBType.MsSQLServer, param, GlobalVariables.g_ConnectionStringExtra);
                    }
                    break;
                case MySQLType.SqlServerCompact:
                    {
                        // The file-based backends need only the database value. Server, logon,
                        // password and encryption settings are ignored for them.
                        param = AOF_DAL.AOF_COPIA.GetSqlServerCompactJson(aof_sql_database);
                        ret = AOF_DAL.AOF_COPIA.Initialize(AOF_DAL.AOF_DBType.SQLSERVERCOMPACT, param, GlobalVariables.g_ConnectionStringExtra);
                        if (GlobalVariables.g_eAOFServiceType == AOFCommon.AOFServiceType.StandaloneAOFService)
                            PelvatraGSO_DAL.PelvatraGSO_COPIA.Initialize(PelvatraGSO_DAL.PelvatraGSO_DBType.MS_SQLCE, param, GlobalVariables.g_ConnectionStringExtra);
                    }
                    break;
                case MySQLType.SQLITE:
                    {
                        param = AOF_DAL.AOF_COPIA.GetSqliteJson(aof_sql_database);
                        ret = AOF_DAL.AOF_COPIA.Initialize(AOF_DAL.AOF_DBType.SQLITE, param, GlobalVariables.g_ConnectionStringExtra);
                        if (GlobalVariables.g_eAOFServiceType == AOFCommon.AOFServiceType.StandaloneAOFService)
                            PelvatraGSO_DAL.PelvatraGSO_COPIA.Initialize(PelvatraGSO_DAL.PelvatraGSO_DBType.SQLite, param, GlobalVariables.g_ConnectionStringExtra);
                    }
                    break;
            }

            // Only the forecaster Initialize result is checked here.
            if (!ret)
                throw new ApplicationException("Failed to connect to SQL backend of Pelvatra Forecaster");
        }

        /// <summary>
        /// Installs the engine when g_bAOFInstalled is false, or upgrades it in place when it is
        /// true. An upgrade also upgrades other out-of-date engines when running as a standalone
        /// service. The order matters: database access is initialized before remote engines are
        /// queried, the local service is stopped before files are copied, and configuration files
        /// are edited only after the copy has laid them down.
        /// </summary>
        public static void InstallAOF()
        {
            try
            {
                string aof_shared_path = GlobalVariables.InputPath;
                // The list is built from the input path and then extended here with SQLite entries
                // and one licence text, so every later copy in this method and in UpgradeAOF uses
                // the same list.
                List<string> commonFiles = OmegaSetupHelper.GetCommonFiles(aof_shared_path, "AOF");

                UpdateSqliteCommonFiles(commonFiles);

                // A lite licence adds SLA_Lite.txt and any other licence adds SLA.txt, so exactly
                // one agreement file is copied.
                if (GlobalVariables.g_bLiteLicense)
                {
                    commonFiles.Add("SLA_Lite.txt");
                }
                else
                {
                    commonFiles.Add("SLA.txt");
                }

                // The trailing backslash is kept for later combining. CreateDirectory also creates
                // any missing parent folders.
                string aof_dest_path = GlobalVariables.g_AOFInstallPath + "\\";
                if (!Directory.Exists(aof_dest_path))
                {
                    try
                    {
                        Directory.CreateDirectory(aof_dest_path);
                        log.InfoFormat("Successfully created directory: {0}", aof_dest_path);
                        GlobalVariables.g_fnShowProgress?.Invoke(20, "Created directory '" + aof_dest_path + "'");
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(string.Format("Failed to create directory {0} ({1})", aof_dest_path, ex.ExceptionToString()));
                    }
                }

                MyDbModelStore.RemoveEdmx(aof_dest_path);

                if (GlobalVariables.g_bAOFInstalled)
                {
                    // When upgrading, the SQL settings are read from the existing installation
                    // before the data layer is initialized. If they cannot be read, the upgrade
                    // aborts.
                    if (!OmegaSetupHelper.GetSqlSettings("Software\\Pelvatra\\PELVATRA_OMEGA_FORECASTER", GlobalVariables.g_AOFInstallPath))
                        throw new ApplicationException("Failed to determine SQL backend");

                    // Create the data context for current SQL backend
                    InitializeAOFCOPIA();

                    #region update all engines
                    // Remote engines are upgraded only for the standalone service and only when
                    // the run is not limited to a single engine.
                    if (!GlobalVariables.g_bSingleUpgrade && GlobalVariables.g_eAOFServiceType == AOFCommon.AOFServiceType.StandaloneAOFService)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(1, "Querying {0} installed Pooled Generators...", "Pelvatra Forecaster");

                        try
                        {
                            using (PelvatraGSO_DATA.PelvatraGSO_DataContext gso = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext(null))
                            {
                                foreach (var motor in gso.omegamotors)
                                {
                                    // The local engine is skipped by a case-insensitive name
                                    // match, because it is handled by the rest of this method.
                                    if (string.Compare(motor.name, GlobalVariables.EngineName, true) != 0)
                                    {
                                        // An engine is upgraded when forced, or when its recorded
                                        // version differs from the product version. For example,
                                        // an engine at "5.1" is upgraded during a "5.2" setup,
                                        // while one already at "5.2" is skipped unless forced.
                                        if (GlobalVariables.g_forceUpgradeAllEngine || motor.version != GlobalVariables.ProductVersion)
                                        {
                                            // The result is not checked, so one engine failing to
                                            // upgrade does not stop the others. Exceptions from
                                            // reading the table itself are wrapped and rethrown
                                            // below.
                                            UpgradeAOF(motor.name, motor.NETBIOS, motor.aof_home_path, motor.aof_share, commonFiles);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new ApplicationException(string.Format("Could not read Generator database. Error: {0}", ex.ExceptionToString()));
                        }

                    }
                    #endregion

                    // The local service is stopped only after all remote upgrades finish and
                    // before local files are overwritten. It is started again near the end of this
                    // method.
                    if (GlobalVariables.g_eAOFServiceType == AOFCommon.AOFServiceType.StandaloneAOFService)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(5, "Stopping Windows service '" + GlobalVariables.AOFServiceDisplayName + "'");
                        log.InfoFormat("Stopping {0} at machine {1}...", GlobalVariables.AOFServiceDisplayName, Environment.MachineName);
                        ServiceInstaller.StopService(Environment.MachineName, GlobalVariables.AOFServiceName);
                        Thread.Sleep(Constants.PauseAfterServiceStopped);
                        GlobalVariables.g_fnShowProgress?.Invoke(10, "Stopped Windows service '" + GlobalVariables.AOFServiceDisplayName + "'");
                        log.InfoFormat("Successfully stopped {0} at machine {1}", GlobalVariables.AOFServiceDisplayName, Environment.MachineName);
                    }
                }
                else
                {
                    // On a fresh install with a file-based backend, the database file is placed in
                    // the install folder. This path is used later to set g_SqlDatabase before
                    // product configuration.
                    if (GlobalVariables.g_SqlType == MySQLType.SQLITE)
                    {
                        if (string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath))
                        {
                            throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AOFInstallPath");
                        }

                        GlobalVariables.g_AOF_Database = GlobalVariables.g_AOFInstallPath + "\\AOF.db";

                        // An existing database file is deleted only when all three flags agree:
                        // this is the first motor, the file exists, and a clean database was
                        // requested.
                        if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_AOF_Database) && GlobalVariables.g_bCleanDatabase)
                        {
                            try
                            {
                                File.Delete(GlobalVariables.g_AOF_Database);
                            }
                            catch (Exception ex)
                            {
                                throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_AOF_Database, ex.ExceptionSimpleToString());
                            }
                        }
                    }
                    // SQL Server Compact
                    else if (GlobalVariables.g_SqlType == MySQLType.SqlServerCompact)
                    {
                        if (string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath))
                        {
                            throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AOFInstallPath");
                        }

                        GlobalVariables.g_AOF_Database = GlobalVariables.g_AOFInstallPath + "\\AOF.sdf";

                        if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_AOF_Database) && GlobalVariables.g_bCleanDatabase)
                        {
                            try
                            {
                                File.Delete(GlobalVariables.g_AOF_Database);
                            }
                            catch (Exception ex)
                            {
                                throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_AOF_Database, ex.ExceptionSimpleToString());
                            }
                        }
                    }

                    // Create COPIA package
                    InitializeAOFCOPIA();
                }

                #region if not installed, create/adjust share folder to enable non admin to run command
                // The share is created only on a fresh install. On upgrade the existing share is
                // left as it is. Its name comes from GetAOFShare, so it depends on the alias at
                // this moment.
                if (!GlobalVariables.g_bAOFInstalled)
                {
                    // Collects accounts for read and full access, which are passed to the share as
                    // arrays.
                    GetDomainUsersShareACE(out List<string> readAccounts, out List<string> fullAccounts);
                    Utilities.PrepareShareFolder(GlobalVariables.g_AOFInstallPath, GetAOFShare(), "Pelvatra Forecaster share", readAccounts.ToArray(), fullAccounts.ToArray() );
                }
                #endregion

                #region actual install. NOTE : change configuration file before installation

                // Called a second time on the same folder because the database steps between the
                // two calls may run before the copy.
                MyDbModelStore.RemoveEdmx(aof_dest_path);

                #region Delete old diagnotic file if exists (2.2.6002)

                try
                {
                    File.Delete(Path.Combine(aof_dest_path, "package.patch"));
                }
                catch
                {
                    //ignore if failed
                }
                #endregion
                // Copies to the local install folder with the same list and version used for the
                // remote upgrades.
                OmegaSetupHelper.CopyProductFiles("AOF", aof_dest_path, commonFiles, GlobalVariables.g_AOFVersion);

                // temporary fix
                var wrongMicrosoftIdentityClientDll = Path.Combine(aof_dest_path, "Microsoft.Identity.Client.dll");
                // Removes this DLL from the install folder if the copy left one there. A failed
                // delete is ignored.
                if (File.Exists(wrongMicrosoftIdentityClientDll))
                {
                    try
                    {
                        File.Delete(wrongMicrosoftIdentityClientDll);
                    }
                    catch
                    {
                        //if failed, ignore
                    }
                }

                #region change certain configuration values after installation
                // The configuration edits below are made only on a fresh install. An upgrade keeps
                // whatever alias and generator values the existing files hold.
                if (!GlobalVariables.g_bAOFInstalled)
                {
                    // The service configuration exists only for the standalone service. Its alias
                    // and generator keys are added if missing and overwritten if present.
                    if (GlobalVariables.g_eAOFServiceType == AOFCommon.AOFServiceType.StandaloneAOFService)
                    {
                        System.Configuration.Configuration aof_config = GlobalVariables.GetAOFSvcConfiguration(GlobalVariables.g_AOFInstallPath);
                        if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                        {
                            // The alias is written only when one is set. With no alias, any
                            // existing key is left untouched.
                            KeyValueConfigurationElement conf = aof_config.AppSettings.Settings["alias"];
                            if (conf == null)
                                aof_config.AppSettings.Settings.Add(new KeyValueConfigurationElement("alias", GlobalVariables.g_EngineAlias));
                            else
                                conf.Value = GlobalVariables.g_EngineAlias;
                        }

                        string engineType = string.Empty;
                        switch (GlobalVariables.g_eAOFServiceType)
                        {
                            case AOFCommon.AOFServiceType.StandaloneAOFService:
                                engineType = "standalone";
                                break;
                            case AOFCommon.AOFServiceType.AOFService:
                                engineType = "normal";
                                break;
                            default: break;
                        }
                        // The generator key is written only when the service type maps to a name.
                        // Types other than the two listed leave it unchanged.
                        if (!string.IsNullOrEmpty(engineType))
                        {
                            KeyValueConfigurationElement conf = aof_config.AppSettings.Settings["generator"];
                            if (conf == null)
                                aof_config.AppSettings.Settings.Add(new KeyValueConfigurationElement("generator", engineType));
                            else
                                conf.Value = engineType;
                        }

                        aof_config.Save();
                    }

                    // The main configuration is edited for every service type, following the same
                    // add-or-overwrite rule for alias and generator.
                    System.Configuration.Configuration aof_main_config = GlobalVariables.GetAOFSvcMainConfiguration(GlobalVariables.g_AOFInstallPath);
                    if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                    {
                        KeyValueConfigurationElement conf = aof_main_config.AppSettings.Settings["alias"];
                        if (conf == null)
                            aof_main_config.AppSettings.Settings.Add(new KeyValueConfigurationElement("alias", GlobalVariables.g_EngineAlias));
                        else
                            conf.Value = GlobalVariables.g_EngineAlias;
                    }

                    // Gives "standalone" or "normal" by service type. Any other type leaves the
                    // string empty, so the generator key below is skipped.
                    string mainEngineType = string.Empty;
                    switch (GlobalVariables.g_eAOFServiceType)
                    {
                        case AOFCommon.AOFServiceType.StandaloneAOFService:
                            mainEngineType = "standalone";
                            break;
                        case AOFCommon.AOFServiceType.AOFService:
                            mainEngineType = "normal";
                            break;
                        default: break;
                    }
                    if (!string.IsNullOrEmpty(mainEngineType))
                    {
                        KeyValueConfigurationElement conf = aof_main_config.AppSettings.Settings["generator"];
                        if (conf == null)
                            aof_main_config.AppSettings.Settings.Add(new KeyValueConfigurationElement("generator", mainEngineType));
                        else
                            conf.Value = mainEngineType;
                    }

                    aof_main_config.Save();
                }
                #endregion

                if (GlobalVariables.g_operation == SetupOper.INSTALL || GlobalVariables.g_operation == SetupOper.UPGRADE)
                {
                    GlobalVariables.g_fnShowProgress?.Invoke(51, "Preparing Pelvatra Forecaster SQL database...");
                    // The database is cleaned only on INSTALL for the first motor with the clean
                    // flag set. An UPGRADE, or a later motor's install, always passes false.
                    PrepareAOFDatabase((GlobalVariables.g_operation == SetupOper.INSTALL && GlobalVariables.g_bFirstMotor && GlobalVariables.g_bCleanDatabase));
                }

                #region 1. configure registry

                // Product entries are written only on INSTALL. For file-based backends,
                // g_SqlDatabase is first replaced with the database file path set earlier, so the
                // entries point at that file.
                if (GlobalVariables.g_operation == SetupOper.INSTALL)
                {
                    GlobalVariables.g_fnShowProgress?.Invoke(60, "Configuring product system registry entries...");
                    if (!string.IsNullOrEmpty(GlobalVariables.g_AOF_Database))
                    {
                        GlobalVariables.g_SqlDatabase = GlobalVariables.g_AOF_Database;
                    }
                    // A false result is logged as fatal and aborts the install.
                    if (!OmegaSetupHelper.ConfigureProducts(GlobalVariables.g_AOFInstallPath, "PELVATRA_OMEGA_FORECASTER", false, false))
                    {
                        log.Fatal("Could not configure product registry entries");
                        throw new ApplicationException("Product configuration failed");
                    }
                }
                #endregion

                #region 2. configure service
                if (GlobalVariables.g_eAOFServiceType == AOFCommon.AOFServiceType.StandaloneAOFService)
                {
                    if (!GlobalVariables.g_bAOFInstalled)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(80, "Installing Windows service '" + GlobalVariables.AOFServiceDisplayName + "'...");

                        string serviceExe = GlobalVariables.g_AOFInstallPath + "\\AOFSvc.exe";

                        // For a group managed service account, "$" is appended unless it is
                        // already there; for example "svcForecast" becomes "svcForecast$". Such
                        // accounts are given a null password, and other accounts use the
                        // configured password.
                        string accountName = GlobalVariables.g_bUseGMSA && !GlobalVariables.g_ServiceAcct.EndsWith("$") ? GlobalVariables.g_ServiceAcct + "$" : GlobalVariables.g_ServiceAcct;
                        string password = GlobalVariables.g_bUseGMSA ? null : GlobalVariables.g_ServicePassword;

                        // The account is granted the right to log on as a service before the
                        // service is created under it.
                        AssignUserRights.GrantLogonAsServiceRights(accountName);

                        ServiceInstaller.InstallAndStart(Environment.MachineName, GlobalVariables.AOFServiceName, GlobalVariables.AOFServiceDisplayName, serviceExe, "Receive client request and save Pelvatra Forecaster data",
                                                            accountName, password, 3);
                    }
                    else
                    {
                        // On upgrade the service already exists, so it is only started again after
                        // being stopped earlier in this method.
                        ServiceInstaller.StartService(Environment.MachineName, GlobalVariables.AOFServiceName);
                    }

                    GlobalVariables.g_fnShowProgress?.Invoke(100, "Started Windows service '" + GlobalVariables.AOFServiceDisplayName + "'");
                }
                #endregion

                #endregion

                log.InfoFormat("Successfully {2} {0} at machine {1}", GlobalVariables.AOFServiceDisplayName, Environment.MachineName, GlobalVariables.g_bAOFInstalled ? "upgraded" : "installed");
            }
            catch (Exception ex)
            {
                // Every failure, including the MyUserException thrown above, is wrapped again with
                // the display name and machine name.
                throw new MyUserException("Could not install {0} at machine {1}. Exception: {2}", GlobalVariables.AOFServiceDisplayName, Environment.MachineName, ex.ExceptionToString());
            }
        }

        /// <summary>
        /// Does nothing but log when the engine is not installed. Otherwise it removes, in order,
        /// the standalone service, the engine's database row, the product entries, the share and
        /// the install folder.
        /// </summary>
        public static void UninstallAOF()
        {
            try
            {

                if (GlobalVariables.g_bAOFInstalled)
                {
                    #region 1. delete service
                    if (GlobalVariables.g_eAOFServiceType == AOFCommon.AOFServiceType.StandaloneAOFService)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(1, "Removing Windows service '" + GlobalVariables.AOFServiceDisplayName + "'");

                        // The service is removed first so that no running process holds files in
                        // the install folder when it is deleted below.
                        ServiceInstaller.Uninstall(Environment.MachineName, GlobalVariables.AOFServiceName);
                        GlobalVariables.g_fnShowProgress?.Invoke(30, "Removed Windows service '" + GlobalVariables.AOFServiceDisplayName + "'");
                    }
                    #endregion

                    #region update the registry : Omega/Servers
                    // If the SQL settings cannot be read, removing the engine's row is skipped and
                    // uninstall goes on.
                    if (OmegaSetupHelper.GetSqlSettings("Software\\Pelvatra\\PELVATRA_OMEGA_FORECASTER", GlobalVariables.g_AOFInstallPath))
                    {
                        try
                        {
                            // Any error while initializing or removing the row is swallowed, so a
                            // database that cannot be reached does not block uninstall.
                            InitializeAOFCOPIA();
                            using (PelvatraGSO_DATA.PelvatraGSO_DataContext gso = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext(null))
                            {
                                // The row is matched by exact name in the query. When no row
                                // matches, nothing is saved.
                                PelvatraGSO_DATA.Models.OmegaMotorTable motor = gso.omegamotors.Where(e => e.name == GlobalVariables.EngineName).FirstOrDefault();
                                if (motor != null)
                                {
                                    gso.omegamotors.Remove(motor);
                                    gso.SaveChanges();
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    #endregion

                    #region 2. update registry
                    //registry
                    GlobalVariables.g_fnShowProgress?.Invoke(50, "Removing product system registry entries...");

                    // The true argument, with the progress text around it, marks this as the
                    // removal counterpart of the install call. Its result is not checked.
                    OmegaSetupHelper.ConfigureProducts(GlobalVariables.g_AOFInstallPath, "PELVATRA_OMEGA_FORECASTER", true, false);

                    GlobalVariables.g_fnShowProgress?.Invoke(50, "Removed");
                    #endregion

                    #region 3. delete files
                    GlobalVariables.g_fnShowProgress?.Invoke(60, "Deleting product files...");
                    // The share name is derived again from the current alias, so it matches the
                    // share created at install only if the alias is unchanged.
                    Utilities.DeleteShareFolder(GetAOFShare());

                    try
                    {
                        // Deletes recursively. If that fails, the folder is logged and added to
                        // g_PostUninstallFolders instead of failing the uninstall.
                        Directory.Delete(GlobalVariables.g_AOFInstallPath, true);
                    }
                    catch (Exception ex)
                    {
                        log.DebugFormat("Could not delete directory: {0} ({1})", GlobalVariables.g_AOFInstallPath, ex.ExceptionToString());
                        GlobalVariables.g_PostUninstallFolders.Add(GlobalVariables.g_AOFInstallPath);
                    }

                    GlobalVariables.g_fnShowProgress?.Invoke(90, "Deleted product files in folder '" + GlobalVariables.g_AOFInstallPath + "'");
                    #endregion

                    log.InfoFormat("Successfully uninstalled {0} service at machine {1}", GlobalVariables.AOFServiceDisplayName, Environment.MachineName);
                }
                else
                {
                    log.InfoFormat("{0} service is not installed at machine {1}", GlobalVariables.AOFServiceDisplayName, Environment.MachineName);
                }
            }
            catch (Exception ex)
            {
                // Every failure is wrapped in MyUserException with the service display name.
                throw new MyUserException("Failed to uninstall {0} service. Exception: {1}", GlobalVariables.AOFServiceDisplayName, ex.ExceptionToString());
            }
        }

    }
}
