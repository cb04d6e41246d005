/*
 * Installs or upgrades the alert mechanism on the local machine and, for the StandaloneAAMService
 * type, also upgrades the other pooled engines listed in the engine table through their shares.
 * InstallAAM drives the whole run. It builds the file list, which UpdateSqliteCommonFiles may
 * extend. On upgrade it reads the SQL settings, calls InitializeAAMCOPIA to connect the four data
 * contexts, and hands each remote engine to UpgradeAAM. It then stops the local service, copies
 * files, writes app configs on a first install, prepares the database and registry, and installs
 * or restarts the Windows service. All state flows through GlobalVariables (service type, install
 * path, SQL settings and the installed/first-engine/clean flags), and every path stops a service
 * before its files are overwritten.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PelvatraCommon;
using RalriTor;
using PelvatraWin32APIHelper;
using PelvatraSetupCommon;
using AAM_DAL;
using PelvatraAtlas_DAL;
using CAL_DAL;
using PelvatraGSO_DAL;
using AAMCommon;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        private static string GetAAMShare() {
            // With no engine alias the share is the fixed name; with an alias GetMotorShare
            // derives it from the alias and this machine's name. It is only read when a fresh
            // install prepares the share folder.
            return string.IsNullOrEmpty(GlobalVariables.g_EngineAlias)
                ? "PelvatraAlertMechanism"
                : PelvatraCommon.Utilities.GetMotorShare(GlobalVariables.g_EngineAlias, Environment.MachineName, "PelvatraAlertMechanism");
        }

        /// <summary>
        /// Upgrades one other pooled engine over its admin share and returns false instead of
        /// throwing, so a failing engine does not stop the caller's loop. Its service is stopped
        /// and restarted only for the StandaloneAAMService type.
        /// </summary>
        private static bool UpgradeAAM(string motorName, string machine, string home_path, string share, List<string> commonFiles) {
            try {
                // serviceMotorName picks which service name and display name are looked up. An
                // empty value selects the default service, and the engine name selects a
                // per-engine service.
                string serviceMotorName = motorName;
                // With no NETBIOS name the engine name doubles as the machine name. For example,
                // motorName "ENG2" and machine "" give machine "ENG2" and the default service.
                if (string.IsNullOrEmpty(machine)) {
                    machine = motorName;
                    serviceMotorName = string.Empty;
                }
                else if (string.Compare(machine, motorName, true) == 0) {
                    serviceMotorName = string.Empty;
                }

                string serviceName = GlobalVariables.GetAAMServiceName(serviceMotorName);
                string serviceDisplayName = GlobalVariables.GetAAMServiceDisplayName(serviceMotorName);

                // Only StandaloneAAMService runs a Windows service that must be stopped before its
                // files are replaced. Other types copy files with no stop or start.
                if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.StandaloneAAMService) {
                    GlobalVariables.g_fnShowProgress?.Invoke(1, "Stopping Windows service '" + serviceDisplayName + "' at " + machine);
                    log.InfoFormat("Stopping {0} service at machine {1}...", serviceDisplayName, machine);
                    try {
                        ServiceInstaller.StopService(machine, serviceName, true);
                        // The fixed pause after the stop request gives the service time to exit
                        // before the copy starts.
                        Thread.Sleep(Constants.PauseAfterServiceStopped);
                    }
                    catch(Exception e1) {
                        log.ErrorFormat("Could not stop service {0} at machine '{1}' ({2})", serviceName, machine, e1.ExceptionToString());
                        GlobalVariables.g_fnDisplayMessage("Could not stop service {0} at machine '{1}'", serviceName, machine);
                        // A failed stop aborts this engine before any file is touched, so a
                        // running service is not left half-upgraded. The caller moves on to the
                        // next engine.
                        return false;
                    }
                    GlobalVariables.g_fnShowProgress?.Invoke(10, "Stopped Windows service '" + serviceDisplayName + "'");
                    log.InfoFormat("Successfully stopped {0} at machine {1}", serviceDisplayName, machine);
                }

                // The share path must end in a backslash. Either branch guarantees this, for
                // example "\\HOST\PelvatraAlertMechanism\", before Path.Combine and the file copy
                // use it.
                string remotepath = PelvatraCommon.Utilities.GetRemoteEngineShare(motorName, machine, home_path, share, "PelvatraAlertMechanism");
                if(string.IsNullOrEmpty(remotepath)) remotepath = string.Format(@"\\{0}\{1}\", machine, "PelvatraAlertMechanism");
                else remotepath += @"\";

                // Model store files are removed from the remote folder before the copy. Each
                // product copy in this file follows the same order: RemoveEdmx, delete
                // package.patch, copy, delete the DLL, extract.
                MyDbModelStore.RemoveEdmx(remotepath);
                try {
                    string package_file = Path.Combine(remotepath, "package.patch");
                    // File.Delete does not throw when the file is simply absent. Any other
                    // failure, such as a missing folder or access denied, is swallowed so it
                    // cannot abort the upgrade.
                    File.Delete(package_file);
                }
                catch {
                    //Squelch.
                }
                // The service was stopped above for StandaloneAAMService, so its binaries are not
                // locked while they are overwritten.
                OmegaSetupHelper.CopyProductFiles("AAM", remotepath, commonFiles, GlobalVariables.g_AAMVersion);

                // Delete conflicting dll (non-unmanaged)
                string confliting_dll = Path.Combine(remotepath, "Microsoft.Identity.Client.dll");
                // The delete runs after CopyProductFiles, so a copy of this DLL placed by that
                // step is removed too. A failed delete is ignored and the upgrade goes on.
                if (File.Exists(confliting_dll)) {
                    try {
                        File.Delete(confliting_dll);
                    }
                    catch {
                        //Squlched.
                    }
                }

                // This runs after the DLL delete, so anything it writes into the folder is left in
                // place.
                ExtractMSGraphEmailDll(remotepath);

                if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.StandaloneAAMService) {
                    // The service is restarted only for the type that was stopped above, keeping
                    // the stop and start paired.
                    ServiceInstaller.StartService(machine, serviceName, true, 30);
                    GlobalVariables.g_fnShowProgress?.Invoke(100, "Started Windows service '" + serviceDisplayName + "' at " + machine);
                }
                // true means the stop, the copy and, for the standalone type, the restart all
                // finished without throwing.
                return true;
            }
            catch (Exception e) {
                // Any unexpected exception, including a copy or start failure, is reported through
                // the error callback, and false is returned instead of propagating.
                GlobalVariables.g_fnShowErrorMessage?.Invoke("Could not install {0} service at machine {1}. Exception: {2}", "Pelvatra Alert Mechanism", machine, e.ExceptionToString());
                return false;
            }
        }

        /// <summary>
        /// Chooses the database settings, builds one connection JSON for the configured SQL type
        /// and initializes four data contexts from it: AAM, Atlas, CAL and GSO. Call it before any
        /// GetDbContext in this file. InstallAAM calls it on upgrade after GetSqlSettings, and on a
        /// fresh install when SQL is required.
        /// </summary>
        private static void InitializeAAMCOPIA() {
            // The flag is set before any of the Initialize calls below.
            DbConfigurationUsingModelStore.bDisabled = true;
            string sJson;
            bool bret;
            // When g_AAM_SQLDbCfgInfo is null, each setting falls back to the matching global SQL
            // value. Otherwise all six come from that object, so the two sources are never mixed.
            string my_db_server = null == GlobalVariables.g_AAM_SQLDbCfgInfo ? GlobalVariables.g_SqlServer : GlobalVariables.g_AAM_SQLDbCfgInfo.SqlServer;
            string my_db_name = null == GlobalVariables.g_AAM_SQLDbCfgInfo ? GlobalVariables.GetAAMDatabase() : GlobalVariables.g_AAM_SQLDbCfgInfo.SqlDatabase;
            string my_db_logon = null == GlobalVariables.g_AAM_SQLDbCfgInfo ? GlobalVariables.g_SqlLogon : GlobalVariables.g_AAM_SQLDbCfgInfo.SqlLogon;
            string my_db_pwd = null == GlobalVariables.g_AAM_SQLDbCfgInfo ? GlobalVariables.g_SqlPassword : GlobalVariables.g_AAM_SQLDbCfgInfo.SqlPassword;
            bool my_trust_server_certificate = null == GlobalVariables.g_AAM_SQLDbCfgInfo ? GlobalVariables.g_TrustServerCertificate : GlobalVariables.g_AAM_SQLDbCfgInfo.TrustServerCertificate;
            bool my_bEncrypt = null == GlobalVariables.g_AAM_SQLDbCfgInfo ? GlobalVariables.g_Encrypt : GlobalVariables.g_AAM_SQLDbCfgInfo.Encrypt;
            // The logon option is null unless the AAM-specific config exists and has a
            // LogonOption, in which case its enum description is passed.
            string my_db_logon_option = null != GlobalVariables.g_AAM_SQLDbCfgInfo && null != GlobalVariables.g_AAM_SQLDbCfgInfo.LogonOption ? PelvatraCommon.Utilities.GetEnumDescription(GlobalVariables.g_AAM_SQLDbCfgInfo.LogonOption.Value) : null;
            // This logs GetAAMDatabase() even when the AAM-specific config supplies a different
            // database name.
            log.InfoFormat("Pelvatra Alert Mechanism Database: {0}", GlobalVariables.GetAAMDatabase());
            // An unrecognized SQL type falls into the SQL Server case through the shared default
            // label.
            switch (GlobalVariables.g_SqlType) {
                default:
                case MySQLType.MsSQLServer:
                    // Only the SQL Server JSON uses the server, logon, password, certificate and
                    // encryption settings.
                    sJson = AAM_COPIA.GetSqlServerJson(my_db_server,
                                       my_db_name,
                                       my_db_logon_option,
                                       my_db_logon,
                                       my_db_pwd,
                                       my_trust_server_certificate,
                                       my_bEncrypt);
                    // bret comes only from the AAM context. The Atlas, CAL and GSO contexts are
                    // initialized with the same JSON and the same connection-string extra.
                    bret = AAM_COPIA.Initialize(AAM_DBType.MsSQLServer, sJson, GlobalVariables.g_ConnectionStringExtra);
                    PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.MsSQLServer, sJson, GlobalVariables.g_ConnectionStringExtra);
                    CAL_COPIA.Initialize(CAL_DBType.MsSQLServer, sJson, GlobalVariables.g_ConnectionStringExtra);
                    PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.MsSQLServer, sJson, GlobalVariables.g_ConnectionStringExtra);
                    break;
                case MySQLType.SqlServerCompact:
                    // SQL Server Compact and SQLite build their JSON from the database name alone,
                    // which on a fresh install is the file path set in InstallAAM.
                    sJson = AAM_COPIA.GetSqlServerCompactJson(my_db_name);
                    bret = AAM_COPIA.Initialize(AAM_DBType.MS_SQLCE, sJson, GlobalVariables.g_ConnectionStringExtra);
                    PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.MS_SQLCE, sJson, GlobalVariables.g_ConnectionStringExtra);
                    CAL_COPIA.Initialize(CAL_DBType.MS_SQLCE, sJson, GlobalVariables.g_ConnectionStringExtra);
                    PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.MS_SQLCE, sJson, GlobalVariables.g_ConnectionStringExtra);
                    break;
                case MySQLType.SQLITE:
                    sJson = AAM_COPIA.GetSqliteJson(my_db_name);
                    bret = AAM_COPIA.Initialize(AAM_DBType.SQLite, sJson, GlobalVariables.g_ConnectionStringExtra);
                    PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, sJson, GlobalVariables.g_ConnectionStringExtra);
                    CAL_COPIA.Initialize(CAL_DBType.SQLite, sJson, GlobalVariables.g_ConnectionStringExtra);
                    PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, sJson, GlobalVariables.g_ConnectionStringExtra);
                    break;
            }
            // In InstallAAM this exception is caught and rethrown as a MyUserException naming the
            // service and machine.
            if (!bret) {
                throw new ApplicationException("Failed to connect to SQL backend of Pelvatra Alert Mechanism");
            }
        }

        /// <summary>
        /// Mutates the caller's list in place and does nothing unless the SQL type is SQLite.
        /// </summary>
        public static void UpdateSqliteCommonFiles(List<string> commonFiles) {
            if (GlobalVariables.g_SqlType == MySQLType.SQLITE) {
                //SQLite requires msvcr100.dll, which vc_redist currently doesn't validate.
                bool bmatchsqlite = commonFiles.Any(m => string.Compare(m, "msvcr100.dll", true) == 0);
                if (false == bmatchsqlite) {
                    string expectedsysfile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "msvcr100.dll");
                    // The DLL is added to the copy list only when it is neither in the list nor in
                    // the Windows System folder. If the system copy exists, the case is just
                    // logged.
                    if (false == File.Exists(expectedsysfile)) {
                        //We need to install !
                        commonFiles.Add("msvcr100.dll");
                    }
                    else {
                        log.Info("*** Found msvcr100.dll in Windows System directory");
                    }
                }
            }
        }

        /// <summary>
        /// Installs or upgrades the alert service on this machine. For StandaloneAAMService it also
        /// upgrades the other pooled engines. Every failure is rethrown as a MyUserException naming
        /// the service and machine.
        /// </summary>
        public static void InstallAAM() {
            // Every exception in the body, including the ApplicationExceptions thrown below, is
            // wrapped into one MyUserException at the end.
            try {
                string input_path = GlobalVariables.InputPath;
                // The AAM common file list is built from the setup input path and then extended.
                // The same list is reused for each remote engine and for the local copy.
                List<string> commonFiles = OmegaSetupHelper.GetCommonFiles(input_path, "AAM");
                UpdateSqliteCommonFiles(commonFiles);
                // Exactly one license text is added, depending on the lite license flag.
                if (GlobalVariables.g_bLiteLicense) {
                    commonFiles.Add("SLA_Lite.txt");
                }
                else {
                    commonFiles.Add("SLA.txt");
                }

                // The trailing backslash matches the share form used by UpgradeAAM before both are
                // passed to RemoveEdmx and CopyProductFiles.
                string path = GlobalVariables.g_AAMInstallPath + "\\";
                //Create destination folder if not existing.
                if (false == Directory.Exists(path)) {
                    try {
                        Directory.CreateDirectory(path);
                        log.InfoFormat("Successfully created directory: {0}", path);
                        GlobalVariables.g_fnShowProgress?.Invoke(20, "Created directory '" + path + "'");
                    }
                    catch (Exception e1) {
                        // A directory that cannot be created stops the install before any files
                        // are removed or copied.
                        throw new ApplicationException(string.Format("Failed to create directory {0} ({1})", path, e1.ExceptionToString()));
                    }
                }

                // The model store files are removed here before the upgrade branch opens any db
                // context.
                MyDbModelStore.RemoveEdmx(path);
                //Process to all engines for single-tier
                if (GlobalVariables.g_bAAMInstalled) {
                    // AAMService and StandaloneAAMService keep a SQL backend and take this branch.
                    // AlertSender and AlertListener take the else-if branch below, which only
                    // stops their service.
                    if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.AAMService || GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.StandaloneAAMService) {
                        //We need to first to get SQL settings so that we can determine the type of database to use.
                        if (false == OmegaSetupHelper.GetSqlSettings("Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM", GlobalVariables.g_AAMInstallPath)) {
                            // Without the SQL settings the connection cannot be built, so the
                            // upgrade stops here before any service is stopped.
                            throw new ApplicationException("Failed to determine SQL backend");
                        }

                        // The GSO context used for the engine query comes from this
                        // initialization.
                        InitializeAAMCOPIA();
                        // Only a StandaloneAAMService install that is not a single-engine upgrade walks the
                        // engine table. This local engine is skipped by name and upgraded later in
                        // this method.
                        if (false == GlobalVariables.g_bSingleUpgrade && GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.StandaloneAAMService) {
                            //Process to all engines
                            GlobalVariables.g_fnShowProgress?.Invoke(1, "Querying {0} installed Pooled Generators...", "Pelvatra Alert Mechanism");
                            try {
                                // The context is disposed after the loop. Each remote engine is
                                // upgraded while the query is still being enumerated.
                                using (var db_ctx = PelvatraGSO_COPIA.GetDbContext(null)) {
                                    foreach (var engine in db_ctx.omegamotors) {
                                        if (string.Compare(engine.name, GlobalVariables.EngineName, true) != 0) {
                                            // An engine is skipped when its stored version equals
                                            // this product's version, unless a full forced upgrade
                                            // is requested.
                                            if (GlobalVariables.g_forceUpgradeAllEngine || engine.version != GlobalVariables.ProductVersion) {
                                                //Process only engine with different version
                                                UpgradeAAM(engine.name, engine.NETBIOS, engine.aam_home_path, engine.aam_share, commonFiles);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception e) {
                                // UpgradeAAM catches its own errors and returns false, so an
                                // exception here comes from opening or reading the engine table.
                                throw new ApplicationException(string.Format("Could not read engine database. Error: {0}", e.ExceptionToString()));
                            }
                        }

                        // The local standalone service is stopped only after the remote engines,
                        // just before the local files are copied.
                        if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.StandaloneAAMService) {
                            GlobalVariables.g_fnShowProgress?.Invoke(5, "Stopping Windows service '" + GlobalVariables.AAMServiceDisplayName + "'");
                            log.InfoFormat("Stopping {0} at machine {1}...", GlobalVariables.AAMServiceDisplayName, Environment.MachineName);
                            ServiceInstaller.StopService(Environment.MachineName, GlobalVariables.AAMServiceName, true); //We stop it now for upgrade
                            // The pause lets the local service exit before its binaries are
                            // replaced.
                            Thread.Sleep(Constants.PauseAfterServiceStopped);
                            GlobalVariables.g_fnShowProgress?.Invoke(10, "Stopped Windows service '" + GlobalVariables.AAMServiceDisplayName + "'");
                            log.InfoFormat("Successfully stopped {0} at machine {1}", GlobalVariables.AAMServiceDisplayName, Environment.MachineName);
                        }

                        //Update registry settings for existing product
                        if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.AAMService || GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.StandaloneAAMService) {
                            // When g_bRequireSql is false, the contexts are initialized a second
                            // time here. Otherwise PrepareShareDatabase handles the database later
                            // in this method.
                            if (false == GlobalVariables.g_bRequireSql) {
                                //Update productversion of SQL DB
                                InitializeAAMCOPIA();
                            }

                            //Remove empty Google API key setting
                            using (var db_ctx = AAM_COPIA.GetDbContext(null)) {
                                // Only a row keyed exactly GOOGLE_API_KEY is checked. It is marked
                                // deleted and saved only when its value equals the empty string,
                                // so a null value does not match.
                                var google_api_key = db_ctx.configs.FirstOrDefault(m => m.key_name == "GOOGLE_API_KEY");
                                if (google_api_key != null && google_api_key.key_value == "") {
                                    db_ctx.Entry(google_api_key).State = System.Data.Entity.EntityState.Deleted;
                                    db_ctx.SaveChanges();
                                }
                            }
                        }
                    }
                    else if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.AlertSender || GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.AlertListener) {
                        GlobalVariables.g_fnShowProgress?.Invoke(5, "Stopping Windows service '" + GlobalVariables.AAMServiceDisplayName + "'");
                        log.InfoFormat("Stopping {0} at machine {1}...", GlobalVariables.AAMServiceDisplayName, Environment.MachineName);
                        ServiceInstaller.StopService(Environment.MachineName, GlobalVariables.AAMServiceName, true); //We stop it now for upgrade
                        Thread.Sleep(Constants.PauseAfterServiceStopped);
                        GlobalVariables.g_fnShowProgress?.Invoke(10, "Stopped Windows service '" + GlobalVariables.AAMServiceDisplayName + "'");
                        log.InfoFormat("Successfully stopped {0} at machine {1}", GlobalVariables.AAMServiceDisplayName, Environment.MachineName);
                    }
                }
                        
                else {

                    // On a fresh install the database file path is set only for the file-based SQL
                    // types. SQL Server keeps the configured database name.
                    if (GlobalVariables.g_bRequireSql) {
                        if (GlobalVariables.g_SqlType == MySQLType.SQLITE) {
                            if (string.IsNullOrEmpty(GlobalVariables.g_AAMInstallPath)) {
                                throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AAMInstallPath");
                            }
                            // For example, install path "C:\P\AAM" gives "C:\P\AAM\AAM.db".
                            GlobalVariables.g_AAM_Database = GlobalVariables.g_AAMInstallPath + "\\AAM.db";
                            // An existing database file is deleted only on the first engine with
                            // the clean flag set. Otherwise it is kept and reused.
                            if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_AAM_Database) && GlobalVariables.g_bCleanDatabase) {
                                try {
                                    File.Delete(GlobalVariables.g_AAM_Database);
                                }
                                catch (Exception e) {
                                    throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_AAM_Database, e.ExceptionSimpleToString());
                                }
                            }
                        }
                        else if (GlobalVariables.g_SqlType == MySQLType.SqlServerCompact) {
                            if (string.IsNullOrEmpty(GlobalVariables.g_AAMInstallPath)) {
                                throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AAMInstallPath");
                            }
                            // The same rule applies to the SQL Server Compact file, which uses the
                            // .sdf extension.
                            GlobalVariables.g_AAM_Database = GlobalVariables.g_AAMInstallPath + "\\AAM.sdf";
                            if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_AAM_Database) && GlobalVariables.g_bCleanDatabase) {
                                try {
                                    File.Delete(GlobalVariables.g_AAM_Database);
                                }
                                catch (Exception e) {
                                    throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_AAM_Database, e.ExceptionSimpleToString());
                                }
                            }
                        }
                        // The contexts are initialized after the file path is set, so the
                        // file-based JSON points at the new path.
                        InitializeAAMCOPIA();
                    }
                }

                // The share is created only on first install. An upgrade reuses the existing share
                // and its permissions.
                if (false == GlobalVariables.g_bAAMInstalled) {
                    //Installing product
                    List<string> readAccounts, fullAccounts;
                    // The domain accounts returned here become the read and full-control entries
                    // on the new share.
                    GetDomainUsersShareACE(out readAccounts, out fullAccounts);
                    PelvatraCommon.Utilities.PrepareShareFolder(GlobalVariables.g_AAMInstallPath, GetAAMShare(), "Pelvatra Alert Mechanism share", readAccounts.ToArray(), fullAccounts.ToArray());
                }

                // RemoveEdmx and the package.patch delete run before the local copy, in the same
                // order as UpgradeAAM.
                MyDbModelStore.RemoveEdmx(path);
                try {
                    string package_file = Path.Combine(path, "package.patch");
                    File.Delete(package_file);
                }
                catch {
                    //Squelch.
                }
                // For the service types stopped above, the service is not running while its files
                // are overwritten.
                OmegaSetupHelper.CopyProductFiles("AAM", path, commonFiles, GlobalVariables.g_AAMVersion);

                // Delete conflicting dll (non-unmanaged)
                string confliting_dll = Path.Combine(path, "Microsoft.Identity.Client.dll");
                // The delete runs after the copy so a copy of this DLL placed by CopyProductFiles
                // is removed. A failed delete is ignored.
                if (File.Exists(confliting_dll)) {
                    try {
                        File.Delete(confliting_dll);
                    }
                    catch {
                        //Squlched.
                    }
                }

                ExtractMSGraphEmailDll(path);

                // App config files are written only on first install. An upgrade leaves the
                // existing alias and generator settings as they are.
                if (false == GlobalVariables.g_bAAMInstalled) {
                    if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.StandaloneAAMService ||
                        GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.AlertSender || GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.AlertListener) {

                        // This service config is written for StandaloneAAMService, AlertSender and
                        // AlertListener, but not for AAMService.
                        Configuration config = GlobalVariables.GetAAMSvcConfiguration(GlobalVariables.g_AAMInstallPath);
                        // The alias key is written only when an alias is set. An existing key is
                        // overwritten rather than duplicated.
                        if (false == string.IsNullOrEmpty(GlobalVariables.g_EngineAlias)) {
                            var item = config.AppSettings.Settings["alias"];
                            if (item == null) {
                                config.AppSettings.Settings.Add(new KeyValueConfigurationElement("alias", GlobalVariables.g_EngineAlias));
                            }
                            else {
                                item.Value = GlobalVariables.g_EngineAlias;
                            }
                        }

                        // Maps the service type to its generator value: AAMService is "normal",
                        // StandaloneAAMService is "standalone", AlertSender is "mail", AlertListener
                        // is "sms". Any other type writes no generator key.
                        string generator_value = string.Empty;
                        switch (GlobalVariables.g_eAAMServiceType) {
                            case AAMCommon.AAMServiceType.AAMService:
                                generator_value = "normal";
                                break;
                            case AAMCommon.AAMServiceType.StandaloneAAMService:
                                generator_value = "standalone";
                                break;
                            case AAMCommon.AAMServiceType.AlertSender:
                                generator_value = "mail";
                                break;
                            case AAMCommon.AAMServiceType.AlertListener:
                                generator_value = "sms";
                                break;
                        }
                        if (false == string.IsNullOrEmpty(generator_value)) {
                            var item = config.AppSettings.Settings["generator"];
                            if (item == null) {
                                config.AppSettings.Settings.Add(new KeyValueConfigurationElement("generator", generator_value));
                            }
                            else {
                                item.Value = generator_value;
                            }
                        }

                        // Save writes the alias and generator changes back to the config file.
                        config.Save();
                    }
                    // AAMService and StandaloneAAMService also need PelvatraOmegaAAM.exe.config.
                    // AlertSender and AlertListener each get their own service config, which holds
                    // only the alias.
                    if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.AAMService || GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.StandaloneAAMService) {

                        //Save PelvatraOmegaAAM.exe.config
                        Configuration config = GlobalVariables.GetAAMSvcMainConfiguration(GlobalVariables.g_AAMInstallPath);
                        if (false == string.IsNullOrEmpty(GlobalVariables.g_EngineAlias)) {
                            var item = config.AppSettings.Settings["alias"];
                            if (item == null) {
                                config.AppSettings.Settings.Add(new KeyValueConfigurationElement("alias", GlobalVariables.g_EngineAlias));
                            }
                            else {
                                item.Value = GlobalVariables.g_EngineAlias;
                            }
                        }

                        // This block is reached only for AAMService and StandaloneAAMService, so
                        // the value here is "normal" or "standalone".
                        string generator_value = string.Empty;
                        switch (GlobalVariables.g_eAAMServiceType) {
                            case AAMCommon.AAMServiceType.AAMService:
                                generator_value = "normal";
                                break;
                            case AAMCommon.AAMServiceType.StandaloneAAMService:
                                generator_value = "standalone";
                                break;
                            case AAMCommon.AAMServiceType.AlertSender:
                                generator_value = "mail";
                                break;
                            case AAMCommon.AAMServiceType.AlertListener:
                                generator_value = "sms";
                                break;
                        }
                        if (false == string.IsNullOrEmpty(generator_value)) {
                            var item = config.AppSettings.Settings["generator"];
                            if (item == null) {
                                config.AppSettings.Settings.Add(new KeyValueConfigurationElement("generator", generator_value));
                            }
                            else {
                                item.Value = generator_value;
                            }
                        }

                        config.Save();
                    }
                    else if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.AlertSender) {

                        // AlertSender writes the alias into its mail service config. No generator
                        // key is written for it here.
                        Configuration config = GlobalVariables.GetAAMMailSvcConfiguration(GlobalVariables.g_AAMInstallPath);
                        if (false == string.IsNullOrEmpty(GlobalVariables.g_EngineAlias)) {
                            var item = config.AppSettings.Settings["alias"];
                            if (item == null) {
                                config.AppSettings.Settings.Add(new KeyValueConfigurationElement("alias", GlobalVariables.g_EngineAlias));
                            }
                            else {
                                item.Value = GlobalVariables.g_EngineAlias;
                            }
                        }

                        config.Save();
                    }
                    else if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.AlertListener) {

                        // AlertListener writes the alias into its SMS service config in the same
                        // way.
                        Configuration config = GlobalVariables.GetAAMSMSSvcConfiguration(GlobalVariables.g_AAMInstallPath);
                        if (false == string.IsNullOrEmpty(GlobalVariables.g_EngineAlias)) {
                            var item = config.AppSettings.Settings["alias"];
                            if (item == null) {
                                config.AppSettings.Settings.Add(new KeyValueConfigurationElement("alias", GlobalVariables.g_EngineAlias));
                            }
                            else {
                                item.Value = GlobalVariables.g_EngineAlias;
                            }
                        }

                        config.Save();
                    }
                }

                // When SQL is required, the database is prepared on both install and upgrade,
                // after the files are in place.
                if (GlobalVariables.g_operation == SetupOper.INSTALL || GlobalVariables.g_operation == SetupOper.UPGRADE) {
                    if (GlobalVariables.g_bRequireSql) {
                        GlobalVariables.g_fnShowProgress?.Invoke(51, "Preparing Pelvatra Alert Mechanism SQL database...");
                        // The database is wiped only on Install, only on the first engine, and
                        // only with the clean flag set. Upgrade always keeps existing data.
                        bool bCleanDatabase = GlobalVariables.g_operation == SetupOper.INSTALL && GlobalVariables.g_bFirstMotor && GlobalVariables.g_bCleanDatabase;
                        // For example, an upgrade on the first engine with the clean flag set
                        // still passes false and keeps the data.
                        PrepareShareDatabase(bCleanDatabase, false);
                    }
                }

                // Registry configuration runs only on install. Upgrade keeps the existing registry
                // entries.
                if (GlobalVariables.g_operation == SetupOper.INSTALL) {
                    //Configure registry
                    bool bMpsDiscovery = true;
                    // MPS discovery is enabled only for the queue service types, AlertSender and
                    // AlertListener.
                    if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.AAMService ||
                        GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.StandaloneAAMService) {
                        bMpsDiscovery = false;
                    }

                    GlobalVariables.g_fnShowProgress?.Invoke(60, "Configuring product system registry entries...");
                    // On a fresh file-based install, g_SqlDatabase is replaced with the AAM
                    // database file path before ConfigureProducts runs. For SQL Server,
                    // g_AAM_Database is not set in this method.
                    if (string.IsNullOrEmpty(GlobalVariables.g_AAM_Database) == false) {
                        GlobalVariables.g_SqlDatabase = GlobalVariables.g_AAM_Database;
                    }
                    // A registry failure is logged as fatal and aborts the install before the
                    // Windows service is created.
                    if (false == OmegaSetupHelper.ConfigureProducts(GlobalVariables.g_AAMInstallPath, "PELVATRA_ALERT_MECHANISM", false, bMpsDiscovery)) {
                        log.Fatal("Could not configure product registry entries");
                        throw new ApplicationException("Product configuration failed");
                    }
                }

                // Install only when AAM is not yet installed
                if (GlobalVariables.g_eAAMServiceType != AAMCommon.AAMServiceType.AAMService) {
                    // AAMService gets no Windows service. Other types get the service installed on
                    // first install and started on upgrade, since it was stopped earlier for
                    // upgrade.
                    if(!GlobalVariables.g_bAAMInstalled)
                    {
                        // initial install
                        GlobalVariables.g_fnShowProgress?.Invoke(80, "Installing Windows service '" + GlobalVariables.AAMServiceDisplayName + "'...");

                        // The service executable is expected in the install folder just copied.
                        string exec_file = GlobalVariables.g_AAMInstallPath + "\\AAMSvc.exe";
                        // With gMSA a trailing "$" is appended when missing. For example,
                        // "DOMAIN\svc" becomes "DOMAIN\svc$", while "DOMAIN\svc$" is left
                        // unchanged.
                        string serviceAccount = GlobalVariables.g_bUseGMSA && !GlobalVariables.g_ServiceAcct.EndsWith("$") ?
                        GlobalVariables.g_ServiceAcct + "$" :
                        GlobalVariables.g_ServiceAcct;
                        // A gMSA account takes no password, so null is passed. Otherwise the
                        // configured service password is used.
                        string servicePassword = GlobalVariables.g_bUseGMSA ? null : GlobalVariables.g_ServicePassword;

                        // The account is granted the log-on-as-service right before the service is
                        // created under it.
                        AssignUserRights.GrantLogonAsServiceRights(serviceAccount);
                        
                        ServiceInstaller.InstallAndStart(Environment.MachineName,
                            GlobalVariables.AAMServiceName,
                            GlobalVariables.AAMServiceDisplayName,
                            exec_file,
                            GlobalVariables.AAMServiceDescription,
                            serviceAccount, servicePassword,
                            3,
                            false,
                            true,
                            30,
                            true /*bStartImmediately*/);
                    }
                    else
                    {
                        // restart service
                        ServiceInstaller.StartService(Environment.MachineName,
                                                      GlobalVariables.AAMServiceName,
                                                      true,
                                                      30);
                    }

                    GlobalVariables.g_fnShowProgress?.Invoke(100, "Started Windows service '" + GlobalVariables.AAMServiceDisplayName + "'");
                }

                // The third argument turns the message into "upgraded" or "installed" depending on
                // the installed flag.
                log.InfoFormat("Successfully {2} {0} at machine {1}", GlobalVariables.AAMServiceDisplayName, Environment.MachineName, GlobalVariables.g_bAAMInstalled ? "upgraded" : "installed");
            }
            catch (Exception e) {
                // The outer catch turns any failure into a MyUserException that names the service
                // display name and machine.
                throw new MyUserException("Could not install {0} at machine {1}. Exception: {2}", GlobalVariables.AAMServiceDisplayName, Environment.MachineName, e.ExceptionToString());
            }
        }//InstallAAM
    }
}
