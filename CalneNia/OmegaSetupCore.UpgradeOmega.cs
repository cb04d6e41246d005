/*
 * Installs, upgrades and removes parts of a Pelvatra Omega deployment from a static setup class.
 * Every step reads and writes shared static state in GlobalVariables and reports through its
 * optional progress and message callbacks. PrepareAOFDatabase checks the forecaster database, can
 * reseed a demo data store and bundled dashboard bookmarks, and for a standalone forecaster
 * service registers or refreshes this engine's row in the GSO database. InstallNGINX and
 * UninstallNGINX manage the reverse proxy Windows service, which runs either NGINX or the WIA
 * proxy behind a service wrapper and keeps its configuration across upgrades. UpgradeOmega stops
 * an engine's service, upgrades its AAM and AOF components on a primary, then copies new product
 * files to the engine's share; the remaining helpers edit service configuration files and add a
 * firewall rule.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PelvatraOmegaCommon;
using PelvatraCommon;

using PelvatraSetupCommon;
using PelvatraWin32APIHelper;
using nsoftware.IPWorksZip;
using System.Configuration;
using System.Data.Entity;
using System.Reflection;
using Newtonsoft.Json;
using PelvatraDbAudit;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        #region Private functions

        /// <summary>
        /// Failed database checks throw, but any failure after them is only logged and shown, so
        /// setup continues. When bResetData is true, the demo data store and the dashboard
        /// bookmarks are wiped and reseeded; when it is false, they are left as they are. Whenever
        /// the service type is StandaloneAOFService, the GSO engine registration runs whatever
        /// bResetData is.
        /// </summary>
        private static void PrepareAOFDatabase(bool bResetData)
        {
            GlobalVariables.g_fnShowProgress?.Invoke(0, "Preparing Pelvatra Forecaster SQL database ({0})...", "Pelvatra Forecaster");

            // These checks sit outside the try below, so a failed check stops setup with a
            // user-facing exception before any data is touched, instead of being swallowed by the
            // catch.
            if (!AOF_DAL.AOF_COPIA.CheckDatabase()) throw new MyUserException("Failed to prepare {0} database", "Pelvatra Forecaster");
            // The GSO database is needed only for a StandaloneAOFService, because only it registers
            // the engine below.
            if (GlobalVariables.g_eAOFServiceType == AOFCommon.AOFServiceType.StandaloneAOFService && !PelvatraGSO_DAL.PelvatraGSO_COPIA.CheckDatabase()) throw new MyUserException("Failed to prepare {0} database", "Pelvatra Forecaster");
            
            try
            {
                // Every DataStoreTable row is removed first, so the demo store is created from
                // scratch rather than added next to an older copy.
                if (bResetData)
                {
                    AOF_DAL.AOF_COPIA.ClearObjectDB <AOF_DATA.Models.DataStoreTable>();

                    // The demo store keeps raw data (save_raw_data = 1) and has sharding turned
                    // off (sharding = 0).
                    AOF_DATA.Models.DataStoreTable demoDataStore = new AOF_DATA.Models.DataStoreTable
                    {
                        uuid = Guid.NewGuid(),
                        name = "DS_DEMO",
                        save_raw_data = 1,
                        sharding = 0,
                        sharding_unit = 1,
                    };

                    // Each interval row points back to its parent through mother_uuid and is added
                    // to the parent's collection, so the single Add below receives the whole graph
                    // in one call.
                    demoDataStore.datastorecustomintervals = new List<AOF_DATA.Models.DataStoreCustomIntervalTable>();
                    // Three intervals are attached: 15 with unit 1, 1 with unit 2, and 1 with unit
                    // 3. What each unit value means is defined by the data model, not here.
                    AOF_DATA.Models.DataStoreCustomIntervalTable customInterval = new AOF_DATA.Models.DataStoreCustomIntervalTable
                    {
                        uuid = Guid.NewGuid(),
                        mother_uuid = demoDataStore.uuid,
                        interval = 15,
                        interval_unit = 1
                    };
                    demoDataStore.datastorecustomintervals.Add(customInterval);
                    customInterval = new AOF_DATA.Models.DataStoreCustomIntervalTable
                    {
                        uuid = Guid.NewGuid(),
                        mother_uuid = demoDataStore.uuid,
                        interval = 1,
                        interval_unit = 2
                    };
                    demoDataStore.datastorecustomintervals.Add(customInterval);
                    customInterval = new AOF_DATA.Models.DataStoreCustomIntervalTable
                    {
                        uuid = Guid.NewGuid(),
                        mother_uuid = demoDataStore.uuid,
                        interval = 1,
                        interval_unit = 3
                    };
                    demoDataStore.datastorecustomintervals.Add(customInterval);
                    

                    // The store is added only after all three intervals are attached. The success
                    // message is logged only if Add does not throw.
                    AOF_DAL.AOF_COPIA.Add<AOF_DATA.Models.DataStoreTable>(demoDataStore);
                    MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted sample DataStore '{0}'", "DS_DEMO"));
                }

                if (bResetData)
                {
                    // Existing bookmarks are cleared before the bundled set is loaded again, so a
                    // reset does not leave duplicate dashboards.
                    AOF_DAL.AOF_COPIA.ClearObjectDB<AOF_DATA.Models.BookmarkDashboardTable>();
                    // This inner try keeps a bad or missing bookmark resource from aborting the
                    // engine registration further down. Such an error is only logged.
                    try
                    {

                        // Reads the bookmark JSON through GetJsonStreamReader, with "AAM" as its
                        // first argument, and deserializes it into a list of rows. A JSON null
                        // gives a null list, which makes the ForEach below throw into the catch.
                        var listBookmark = JsonConvert.DeserializeObject<List<AOF_DATA.Models.BookmarkDashboardTable>>(GetJsonStreamReader("AAM", "PELVATRA_FORECASTER_CONSOLE_BOOKMARK_DASHBOARD.json").ReadToEnd());
                        using (var mydataContext = AOF_DAL.AOF_COPIA.GetDbContext())
                        {
                            // Each row is prepared for insertion. Its record header is
                            // initialized, and only then is the checksum computed. The RowVersion
                            // carried in the file is dropped, and the row is flagged as bundled.
                            listBookmark.ForEach(m => 
                            {
                                m.record_header.Initialize(true);
                                m.record_header.md5_checksum = m.calculateCheckSum();
                                m.RowVersion = null;
                                m.bundled = true;
                            });
                            // All rows go in with one SaveChanges, on a context that is disposed
                            // when the using block ends.
                            mydataContext.bookmarks.AddRange(listBookmark);
                            mydataContext.SaveChanges();
                            MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Dashboard Definitions (record count: {0})", listBookmark.Count()));
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString());
                    }
                }

                // Only a standalone forecaster service registers or refreshes the engine row. This
                // matches the GSO database check near the top, which is also limited to that type.
                if (GlobalVariables.g_eAOFServiceType == AOFCommon.AOFServiceType.StandaloneAOFService)
                {
                    // Looks the engine up by its configured name. Null means it has never been
                    // registered, so a full row is created; otherwise only the install-dependent
                    // fields are refreshed.
                    if (PelvatraGSO_DAL.PelvatraGSO_COPIA.Get<PelvatraGSO_DATA.Models.OmegaMotorTable>(e => e.name == GlobalVariables.EngineName) == null)
                    {
                        var engine = new PelvatraGSO_DATA.Models.OmegaMotorTable();
                        engine.uuid = Guid.NewGuid();

                        engine.name = GlobalVariables.EngineName;
                        engine.weight = 100;
                        engine.NETBIOS = Environment.MachineName;
                        engine.home_path = GlobalVariables.g_OmegaInstallPath;
                        // The version comes from the entry assembly, which is the running setup
                        // executable, not from the installed service files.
                        engine.version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
                        engine.status = (int)Constants.EngineStatus.PRIMARY_GENERATOR;
                        engine.TZ = TimeZoneInfo.Local.DisplayName;
                        engine.use_dst = TimeZoneInfo.Local.SupportsDaylightSavingTime;
                        // tz_bias is the current UTC offset in whole minutes, taken at this
                        // moment. For example, +05:30 gives 330, and during daylight saving the
                        // offset already includes the shift.
                        engine.tz_bias = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes;
                        engine.location = GlobalVariables.ComputerLocation;
                        engine.dr_backup_engine = GlobalVariables.g_bDR;
                        // A new row starts as not running and not active, with its heartbeat
                        // stamped now in UTC.
                        engine.running = false;
                        engine.active = false;
                        engine.heartbeat = DateTime.UtcNow;

                        PelvatraGSO_DAL.PelvatraGSO_COPIA.Add<PelvatraGSO_DATA.Models.OmegaMotorTable>(engine);
                    }
                    else
                    {
                        // On an existing row only the home path, version and DR flag change.
                        // Status, time zone, location and weight keep the values from the first
                        // registration.
                        PelvatraGSO_DAL.PelvatraGSO_COPIA.Update<PelvatraGSO_DATA.Models.OmegaMotorTable>((context, m) =>
                        {
                            m.home_path = GlobalVariables.g_OmegaInstallPath;
                            m.version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
                            m.dr_backup_engine = GlobalVariables.g_bDR;
                        }, m => m.name == GlobalVariables.EngineName);
                    }

                    // Falls back to a default cluster name when g_ClusterName is null or empty.
                    string ClusterName;
                    if (string.IsNullOrEmpty(GlobalVariables.g_ClusterName))
                        ClusterName = "Pelvatra Advanced Clustering";
                    else
                        ClusterName = GlobalVariables.g_ClusterName;

                    // The predicate selects every engine row whose cluster differs from
                    // ClusterName, not just this engine's row. Other registered engines are
                    // therefore moved onto the same cluster name.
                    PelvatraGSO_DAL.PelvatraGSO_COPIA.Update<PelvatraGSO_DATA.Models.OmegaMotorTable>((context, e) =>
                    {
                        e.cluster = ClusterName;
                    }, e => e.cluster != ClusterName);
                }
            }
            catch(Exception err)
            {
                // The error is logged in full, and the user sees only a short message pointing to
                // the log.
                log.Error(err.ToString());

                // continue instead of throwing error
                GlobalVariables.g_fnDisplayMessage?.Invoke("Failed to prepare Data Store 'DS_DEMO'. See log for detail");
            }
        }
        #endregion

        #region Public functions
        

        /// <summary>
        /// Installs the reverse proxy service on a primary generator, or upgrades it in place when
        /// the service already exists. On upgrade the proxy kind (NGINX or WIA) is read from the
        /// installed wrapper config; on a fresh install the current g_bUseNGINX value is used. Any
        /// failure is rethrown as a MyUserException carrying the inner exception text.
        /// </summary>
        public static void InstallNGINX()
        {
            string othersFolder; 
            string inputFolder;
            string destFolder;
            List<string> commonFiles;
            string serviceName;
            string serviceDisplayName;
            string backupConfigurationFile;
            bool bNGINXInstalled;

            try
            {
                // Refreshes the install path, version and service type from the machine through
                // ref arguments, so the checks below see the current state rather than values left
                // from earlier.
                GlobalVariables.g_bOmegaInstalled = TestOmegaServiceInstalled(ref PelvatraSetupCommon.GlobalVariables.g_OmegaInstallPath, ref GlobalVariables.g_OmegaVersion, ref GlobalVariables.g_eOmegaServiceType);

                if (!GlobalVariables.g_bOmegaInstalled)
                {
                    throw new MyUserException("Pelvatra Omega is not installed on this machine");
                }

                // Only a primary generator hosts the proxy; secondary and offload engines are
                // rejected.
                if (GlobalVariables.g_eOmegaServiceType != EngineType.Primary) throw new MyUserException("Local machine is not an Pelvatra Omega Primary Generator");

                inputFolder = GlobalVariables.InputPath;
                othersFolder = inputFolder + "\\OTHERS";

                // This list of files from the OTHERS group is handed to CopyProductFiles further
                // down.
                commonFiles = OmegaSetupHelper.GetCommonFiles(inputFolder, "OTHERS");

                // Both the internal name and the display name are built with the engine alias
                // passed in.
                serviceName = PelvatraCommon.Utilities.GetServiceInternalString("NGINX", GlobalVariables.g_EngineAlias);
                serviceDisplayName = PelvatraCommon.Utilities.GetServiceDisplayString("Pelvatra Reverse Proxy Web Server", GlobalVariables.g_EngineAlias);

                bNGINXInstalled = ServiceInstaller.ServiceIsInstalled(Environment.MachineName, serviceName);

                if (bNGINXInstalled)
                {
                    // For an existing service the target is the folder holding its executable, so
                    // an upgrade goes to the current location even if the Omega install path has
                    // since changed.
                    destFolder = System.IO.Path.GetDirectoryName(ServiceInstaller.GetServiceInfo(Environment.MachineName, serviceName).binaryPathName);
                }
                else
                {
                    // A fresh install goes into an NGINX folder beside the Omega install folder,
                    // with @alias added when an alias is set. For example, install path
                    // C:\Pelvatra\Omega with alias A gives C:\Pelvatra\NGINX@A.
                    destFolder = System.IO.Path.GetDirectoryName(PelvatraSetupCommon.GlobalVariables.g_OmegaInstallPath) + "\\NGINX";
                    if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias)) destFolder += "@" + GlobalVariables.g_EngineAlias;

                    // create the folder if not yet exist
                    if (!System.IO.Directory.Exists(destFolder))
                    {
                        try
                        {
                            System.IO.Directory.CreateDirectory(destFolder);
                            log.InfoFormat("Successfully created directory: {0}", destFolder);
                            GlobalVariables.g_fnShowProgress?.Invoke(20, "Created directory '" + destFolder + "'");
                        }
                        catch (Exception err)
                        {
                            // Failing to create the folder aborts the install, and the outer catch
                            // wraps this error into a MyUserException.
                            throw new ApplicationException (string.Format("Failed to create directory {0} ({1})", destFolder, err.ExceptionToString()));
                        }
                    }
                }

                // From here destFolder ends with a separator; this is the form passed to the
                // wrapper config lookup and to CopyProductFiles.
                destFolder += "\\";

                if (bNGINXInstalled)
                {
                    // On upgrade the proxy kind comes from the installed wrapper's program
                    // setting. Any value other than the WIA proxy executable, including a missing
                    // setting, means NGINX.
                    GlobalVariables.g_bUseNGINX = GlobalVariables.GetPelvatraServiceWrapperConfiguration(destFolder).AppSettings.Settings["program"]?.Value != "WIA\\PelvatraOmegaWIAProxy.exe";
                }


                // First, stop the service if running
                if (bNGINXInstalled)
                {
                    GlobalVariables.g_fnShowProgress?.Invoke(5, "Stopping Windows service '" + serviceDisplayName + "'");

                    log.InfoFormat("Stopping {0} at machine {1}...", serviceDisplayName, Environment.MachineName);
                    ServiceInstaller.StopService(Environment.MachineName, serviceName, true);
                    // Waits the configured pause after the stop, before any file in the folder is
                    // touched.
                    Thread.Sleep(Constants.PauseAfterServiceStopped);

                    GlobalVariables.g_fnShowProgress?.Invoke(10, "Stopped Windows service '" + serviceDisplayName + "'");
                    log.InfoFormat("Successfully stopped {0} at machine {1}", serviceDisplayName, Environment.MachineName);
                }

                backupConfigurationFile = null;
                if (bNGINXInstalled)
                {
                    string cfgFile;
                    // Which file is kept across the upgrade depends on the proxy kind: nginx.conf
                    // inside the bundled NGINX folder, or the WIA proxy's appsettings.json.
                    cfgFile = destFolder + (GlobalVariables.g_bUseNGINX ? "\\nginx-1.17.10\\conf\\nginx.conf" : "\\WIA\\appsettings.json");
                    
                    // A missing config file on an installed proxy is treated as a corrupted
                    // install and aborts before any file is replaced.
                    if (!System.IO.File.Exists(cfgFile))
                    {
                        throw new ApplicationException(string.Format("Corrupted {0} installation. Missing configuration file: {1}", GlobalVariables.g_bUseNGINX ? "NGINX" : "WIA", cfgFile));
                    }

                    // The live configuration is copied to a temp file before the file copy and
                    // extraction below, which can overwrite it. It is copied back after
                    // extraction, and the temp file is then deleted.
                    backupConfigurationFile = System.IO.Path.GetTempFileName();
                    System.IO.File.Copy(cfgFile, backupConfigurationFile, true);
                }



                // Copies the OTHERS product files into the target folder. Any leftover
                // package.patch there is then deleted, with every failure ignored.
                OmegaSetupHelper.CopyProductFiles("OTHERS", destFolder, commonFiles, GlobalVariables.g_OmegaVersion);
                try { System.IO.File.Delete(System.IO.Path.Combine(destFolder, "package.patch")); } catch { }

                // Wrapper settings are written only on a fresh install.
                if (!bNGINXInstalled)
                {
                    Configuration cfg;
                    cfg = GlobalVariables.GetPelvatraServiceWrapperConfiguration(destFolder);

                    // For NGINX the wrapper starts nginx.exe and passes -s stop at shutdown. Each
                    // setting is added when absent and overwritten when present.
                    if (GlobalVariables.g_bUseNGINX)
                    {
                        string value = "nginx-1.17.10\\nginx.exe";
                        var setting = cfg.AppSettings.Settings["program"];

                        if (setting == null)
                            cfg.AppSettings.Settings.Add(new KeyValueConfigurationElement("program", value));
                        else
                            setting.Value = value;

                        value = "-s stop";
                        setting = cfg.AppSettings.Settings["shut_down_args"];
                        if (setting == null)
                            cfg.AppSettings.Settings.Add(new KeyValueConfigurationElement("shut_down_args", value));
                        else
                            setting.Value = value;
                    }
                    else
                    {
                        // For the WIA proxy the wrapper starts the proxy executable, and
                        // shut_down_args is removed so no NGINX stop arguments remain.
                        string value = "WIA\\PelvatraOmegaWIAProxy.exe";
                        var setting = cfg.AppSettings.Settings["program"];
                        if (setting == null)
                            cfg.AppSettings.Settings.Add(new KeyValueConfigurationElement("program", value));
                        else
                            setting.Value = value;

                        cfg.AppSettings.Settings.Remove("shut_down_args");
                        

                    }

                    cfg.Save();
                }


                string zippedFileName;
                // The archive for the chosen proxy kind is extracted over the target folder on
                // both install and upgrade.
                zippedFileName = destFolder + "\\" + (GlobalVariables.g_bUseNGINX ? "nginx-1.17.10.zip" : "PelvatraOmegaWIAProxy_bin.zip");
                

                using (Zip zip = new Zip())
                {
                    zip.RuntimeLicense = "<IPWORKS_RUNTIME_LICENSE>";
                    zip.ArchiveFile = zippedFileName;
                    // Scan reads the archive's entry list, and ExtractAll then unpacks every entry
                    // into destFolder.
                    zip.Scan();
                    zip.ExtractToPath = destFolder;
                    zip.ExtractAll();
                }


                // This flag is set only when the Omega service's main config has to change, and it
                // triggers a restart of that service at the end.
                bool mustRestartOmegaSrv;
                mustRestartOmegaSrv = false;
                if (GlobalVariables.g_bUseNGINX)
                {
                    if (bNGINXInstalled)
                    {
                        string nginxConfFile = destFolder + "\\nginx-1.17.10\\conf\\nginx.conf";
                        // Puts the saved nginx.conf back over the one just extracted, then deletes
                        // the temp copy.
                        System.IO.File.Copy(backupConfigurationFile, nginxConfFile, true);
                        System.IO.File.Delete(backupConfigurationFile);
                    }
                    else
                    {
                        // A fresh NGINX install builds nginx.conf from the template by replacing
                        // the ###local_fqdn### and ###omega_dir### markers with this machine's
                        // FQDN and the Omega install path.
                        string cnf = System.IO.File.ReadAllText(othersFolder + "\\nginx.conf.tmpl");
                        cnf = cnf.Replace("###local_fqdn###", PelvatraCommon.Utilities.GetFQDN());
                        cnf = cnf.Replace("###omega_dir###", PelvatraSetupCommon.GlobalVariables.g_OmegaInstallPath);
                        System.IO.File.WriteAllText(destFolder + "\\nginx-1.17.10\\conf\\nginx.conf", cnf);
                    }
                }
                else
                {
                    Configuration cfg;
                    KeyValueConfigurationElement setting;

                    if (bNGINXInstalled)
                    {
                        string appSettingsFile = destFolder + "\\WIA\\appsettings.json";
                        // Puts the saved WIA appsettings.json back over the extracted one, then
                        // deletes the temp copy.
                        System.IO.File.Copy(backupConfigurationFile, appSettingsFile, true);
                        System.IO.File.Delete(backupConfigurationFile);
                    }

                    //change value of "wia_proxy_address" from "" to "other"
                    cfg = GlobalVariables.GetOmegaSvcMainConfiguration(PelvatraSetupCommon.GlobalVariables.g_OmegaInstallPath);
                    // The Omega service needs wia_proxy_address set to other. The config is saved
                    // and a restart is scheduled only when the key was missing or held another
                    // value, so repeated runs do not restart the service without need.
                    setting = cfg.AppSettings.Settings["wia_proxy_address"];
                    if (setting == null)
                    {
                        cfg.AppSettings.Settings.Add(new KeyValueConfigurationElement("wia_proxy_address", "other"));
                        mustRestartOmegaSrv = true;
                    }
                    else if (setting.Value != "other")
                    {
                        setting.Value = "other";
                        mustRestartOmegaSrv = true;
                    }
                    if (mustRestartOmegaSrv)
                    {
                        cfg.Save();
                    }
                }
               

                // install or start the Windows service
                if (!bNGINXInstalled)
                {  // install as a Windows service
                    GlobalVariables.g_fnShowProgress?.Invoke(80, "Installing Windows service '" + serviceDisplayName + "'...");
                    string svcexe;
                    svcexe = destFolder + "\\PelvatraServiceWrapper.exe";
                    // The wrapper executable copied from OTHERS is what the service runs, and the
                    // wrapper's config decides whether it launches NGINX or the WIA proxy.
                    ServiceInstaller.InstallAndStart(Environment.MachineName, serviceName, serviceDisplayName, svcexe, "Pelvatra Omega Reverse Proxy Server", null, null, 3);
                }
                else
                {
                    // An existing service is only started again, since it was stopped earlier and
                    // its registration is unchanged.
                    ServiceInstaller.StartService(Environment.MachineName, serviceName);
                }

                GlobalVariables.g_fnShowProgress?.Invoke(100, "Started Windows service '" + serviceDisplayName + "'");

                if (mustRestartOmegaSrv)
                {
                    GlobalVariables.g_fnShowProgress?.Invoke(100, "Restarting Windows service '" + GlobalVariables.OmegaServiceDisplayName + "'");
                    // Stop, pause, then start, so the Omega service runs with the changed
                    // wia_proxy_address.
                    ServiceInstaller.StopService(Environment.MachineName, GlobalVariables.OmegaServiceName, true);
                    Thread.Sleep(Constants.PauseAfterServiceStopped);
                    ServiceInstaller.StartService(Environment.MachineName, GlobalVariables.OmegaServiceName);
                    GlobalVariables.g_fnShowProgress?.Invoke(100, "Started Windows service '" + GlobalVariables.OmegaServiceDisplayName + "'");
                }

                // The message says upgraded or installed depending on whether the service existed
                // at the start.
                log.InfoFormat("Successfully {2} {0} at machine {1}", serviceDisplayName, Environment.MachineName, (bNGINXInstalled ? "upgraded" : "installed"));
            }
            catch (System.Exception err)
            {
                throw new MyUserException("Could not install {0} at machine {1}. Exception: {2}", "Pelvatra Omega", Environment.MachineName, err.ExceptionToString());
            }
        }

        /// <summary>
        /// Removes the proxy service and deletes the folder that holds its executable; when the
        /// service is not installed it only logs. A failure to delete the folder is logged at debug
        /// level and does not fail the uninstall. A failure to remove the service is rethrown as a
        /// MyUserException.
        /// </summary>
        public static void UninstallNGINX()
        {
            string serviceName;
            string serviceDisplayName;

            serviceName = PelvatraCommon.Utilities.GetServiceInternalString("NGINX", GlobalVariables.g_EngineAlias);
            serviceDisplayName = PelvatraCommon.Utilities.GetServiceDisplayString("Pelvatra Reverse Proxy Web Server", GlobalVariables.g_EngineAlias);

            try
            {
                if (ServiceInstaller.ServiceIsInstalled(Environment.MachineName, serviceName))
                {
                    string destFolder;
                    // The folder is read from the service registration before uninstalling,
                    // because once the service is removed that information can no longer be looked
                    // up.
                    destFolder = System.IO.Path.GetDirectoryName(ServiceInstaller.GetServiceInfo(Environment.MachineName, serviceName).binaryPathName);


                    GlobalVariables.g_fnShowProgress?.Invoke(1, "Removing Windows service '" + serviceDisplayName + "'");
                    ServiceInstaller.Uninstall(Environment.MachineName, serviceName);
                    GlobalVariables.g_fnShowProgress?.Invoke(10, "Removed Windows service '" + serviceDisplayName + "'");

                    // delete product folder
                    GlobalVariables.g_fnShowProgress?.Invoke(80, "Deleting product files...");
                    try
                    {
                        // The delete is recursive, so configuration files in the folder are
                        // removed too.
                        System.IO.Directory.Delete(destFolder, true);
                    }
                    catch (Exception err)
                    {
                        log.DebugFormat("Could not delete directory: {0} ({1})", destFolder, err.ExceptionToString());
                    }

                    GlobalVariables.g_fnShowProgress?.Invoke(90, "Deleted product files in folder '" + destFolder + "'");

                    log.InfoFormat("Successfully uninstalled {0} service at machine {1}", serviceDisplayName, Environment.MachineName);
                }
                else
                {
                    log.InfoFormat("{0} service is not installed at machine {1}", serviceDisplayName, Environment.MachineName);
                }
            }
            catch (System.Exception err)
            {
                throw new MyUserException("Failed to uninstall {0} service. Exception: {1}", serviceDisplayName, err.ExceptionToString());
            }
        }

        /// <summary>
        /// Without an alias the share is the fixed "PelvatraOmega"; with an alias the share name is
        /// derived from the alias and the machine.
        /// </summary>
        private static string GetOmegaShare()
        {
            if (string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                return "PelvatraOmega";
            else
                return PelvatraCommon.Utilities.GetMotorShare(GlobalVariables.g_EngineAlias, Environment.MachineName, "PelvatraOmega");
        }

        /// <summary>
        /// Unpacks EXTRA.zip from the setup input folder into an EXTRA subfolder of toPath.
        /// UpgradeOmega passes the engine share as toPath.
        /// </summary>
        private static void ExtractMSGraphEmailDll(string toPath)
        {
            using (Zip zip = new Zip())
            {
                zip.RuntimeLicense = "<IPWORKS_RUNTIME_LICENSE>";
                zip.ArchiveFile = (System.IO.Path.Combine(GlobalVariables.InputPath, "EXTRA.zip"));

                zip.ExtractToPath = (System.IO.Path.Combine(toPath, "EXTRA"));
                zip.ExtractAll();
            }
        }

        /// <summary>
        /// Returns false instead of throwing, both when the service cannot be stopped and, after
        /// showing the error, when any later step fails. Order matters: GMSA executor services are
        /// removed and the engine service is stopped before any file is replaced, and on a primary
        /// the AAM and AOF components are upgraded before the Omega files. The service is not
        /// started again here.
        /// </summary>
        private static bool UpgradeOmega(string motorName, string machine, string home_path, string share, List<string> commonFiles)
        {
            try
            {
                string motorAlias;
                string motorMachine;

                // If the "Machine" is not set (which means the motor is the local one), "Machine" will be set to "MotorName".
                // In this way, we are processing the engine that is being setup.

                if (String.IsNullOrEmpty(machine))
                {
                    // An empty machine means the local engine: the motor name also serves as the
                    // machine name, and no alias is used.
                    machine = motorName;
                    motorAlias = string.Empty;
                    motorMachine = string.Empty;
                }
                else if (String.Compare(machine, motorName, true) == 0)
                {
                    // A machine name equal to the motor name, compared without regard to case, is
                    // also treated as the unaliased local engine.
                    motorAlias = string.Empty;
                    motorMachine = string.Empty;
                }
                else
                {
                    // A motor on another machine is addressed by its name, which is used both as
                    // the alias and as the machine argument for the GMSA cleanup. The service
                    // names below are built with that alias.
                    motorAlias = motorName;
                    motorMachine = motorName;
                }
                string serviceName;
                string serviceDisplayName;
                // The base service name depends on the global service type of this setup, not on
                // the motor being upgraded. Secondary uses the secondary generator names, and
                // every other type uses the Omega service names.
                serviceName = PelvatraCommon.Utilities.GetServiceInternalString((GlobalVariables.g_eOmegaServiceType == EngineType.Secondary ? "PelvatraSecondaryGeneratorService" : "PelvatraOmegaService"), motorAlias);
                serviceDisplayName = PelvatraCommon.Utilities.GetServiceDisplayString((GlobalVariables.g_eOmegaServiceType == EngineType.Secondary ? "Pelvatra Omega Secondary Generator" : "Pelvatra Omega"), motorAlias);

                var inputFolder = GlobalVariables.InputPath;

                // Here we need to UNINSTALL the GMSServices before stop and start service
                GlobalVariables.g_fnShowProgress?.Invoke(1, "Uninstall Pelvatra Omega GMSA Executor services at " + machine);
                //Remove GMSA services here
                GMSAExecutorExtension.UninstallAllGMSAServices(motorMachine, machine);

                GlobalVariables.g_fnShowProgress?.Invoke(1, "Stopping Windows service '" + serviceDisplayName + "' at " + machine);
                log.InfoFormat("Stopping {0} service at machine {1}...", serviceDisplayName, machine);

                try
                {
                    ServiceInstaller.StopService(machine, serviceName,true);

                    Thread.Sleep(Constants.PauseAfterServiceStopped);
                }
                catch (Exception err)
                {
                    log.ErrorFormat("Could not stop service {0} at machine '{1}' ({2})", serviceName, machine, err.ExceptionToString());
                    // A stop failure ends the upgrade with false before any file is touched.
                    GlobalVariables.g_fnDisplayMessage("Could not stop service {0} at machine '{1}'", serviceName, machine);
                    return false;
                }


                GlobalVariables.g_fnShowProgress?.Invoke(10, "Stopped Windows service '" + serviceDisplayName + "'");
                log.InfoFormat("Successfully stopped {0} at machine {1}", serviceDisplayName, machine);

                if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
                {
                    // For AAM, the file list is gathered and InitializeAAMCOPIA runs first. The
                    // engine row is then read to find AAM's home path and share.
                    var AAM_commonFiles = OmegaSetupHelper.GetCommonFiles(GlobalVariables.InputPath, "AAM");
                    InitializeAAMCOPIA();
                    PelvatraGSO_DATA.Models.OmegaMotorTable m;
                    using (PelvatraGSO_DATA.PelvatraGSO_DataContext context = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext())
                    {
                        // The engine row is looked up by name. If no row matches, the AAM upgrade
                        // is skipped without any message.
                        m = (from e in context.omegamotors where e.name == motorName select e).FirstOrDefault();
                        if (m != null)
                        {
                            UpgradeAAM(m.name, m.NETBIOS, m.aam_home_path, m.aam_share, AAM_commonFiles);
                        }
                    }

                    var AOF_commonFiles = OmegaSetupHelper.GetCommonFiles(GlobalVariables.InputPath, "AOF");

                    // AOF follows the same pattern after AAM, using a fresh context and the
                    // engine's AOF home path and share.
                    InitializeAOFCOPIA();
                    using (PelvatraGSO_DATA.PelvatraGSO_DataContext context = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext())
                    {
                        m = (from e in context.omegamotors where e.name == motorName select e).FirstOrDefault();
                        if (m != null)
                        {
                            UpgradeAOF(m.name, m.NETBIOS, m.aof_home_path, m.aof_share, AOF_commonFiles);
                        }
                    }
                }


                // upgrade Pelvatra Omega
                string machineShare;

                // Resolves the share that files are copied to. When none resolves, the default
                // \\machine\PelvatraOmega\ is used, so machine SRV1 gives \\SRV1\PelvatraOmega\.
                // Either way the result ends with a backslash, and file names are appended to it
                // directly.
                machineShare = PelvatraCommon.Utilities.GetRemoteEngineShare(motorName, machine, home_path, share, "PelvatraOmega");
                if (string.IsNullOrEmpty(machineShare))
                {
                    machineShare = "\\\\" + machine + "\\PelvatraOmega\\";
                }
                else
                {
                    machineShare += "\\";
                }

                // Remove EDMX files before copying new files and setting
                // For doing this, PelvatraOmegaSettings have to be first initialized
                RalriTor.MyDbModelStore.RemoveEdmx(machineShare);
                // Removes any leftover package.patch, ignoring every failure, before the new
                // product files are copied.
                try { System.IO.File.Delete(System.IO.Path.Combine(machineShare, "package.patch")); } catch { }
                OmegaSetupHelper.CopyProductFiles("OMEGA", machineShare, commonFiles, GlobalVariables.g_OmegaVersion);

                // These wrapper and proxy files are copied from OTHERS on top of the product
                // files, overwriting existing copies, unless IsFileNotToCopy excludes them for
                // this share and version.
                List<string> alwaysCopyFiles = new List<string>();
                alwaysCopyFiles.Add("PelvatraServiceWrapper.exe");
                alwaysCopyFiles.Add("PelvatraServiceWrapper.exe.config");
                alwaysCopyFiles.Add("nginx-1.17.10.zip");
                alwaysCopyFiles.Add("PelvatraOmegaWIAProxy_bin.zip");
                foreach (string fileName in alwaysCopyFiles)
                {
                    if (!OmegaSetupHelper.IsFileNotToCopy(fileName, machineShare, GlobalVariables.g_OmegaVersion))
                    {
                        System.IO.File.Copy(inputFolder + "\\OTHERS\\" + fileName, machineShare + fileName, true);
                    }
                }

                // needed to be removed as other version required it....
                string identityClientDll = System.IO.Path.Combine(machineShare, "Microsoft.Identity.Client.dll");
                
                    //if the dll exist remove it as a new one will be copied
                    if (System.IO.File.Exists(identityClientDll))
                    {
                        // An existing Microsoft.Identity.Client.dll at the share root is deleted,
                        // with failures ignored, and then EXTRA.zip is unpacked into the share's
                        // EXTRA subfolder.
                        try { System.IO.File.Delete(identityClientDll); } catch { }
                    }
                    //Extract the MsGraph 2 dll libraries 
                    ExtractMSGraphEmailDll(machineShare);
                

                if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
                {
                    //Delete the old js/css files from the wwwroot folder (we do not want the duplicate css/js files to remain in this folder.
                    OmegaSetupHelper.ClearDirectory(machineShare + "wwwroot", true);
                }

                //delete old .local-chromium folder
                OmegaSetupHelper.ClearDirectory(machineShare + ".local-chromium", true);
                // Reached only when every step above completed without throwing.
                return true;
            }
            catch (System.Exception err)
            {
                // Any failure after the service stop is shown to the user and turned into a false
                // result instead of propagating.
                GlobalVariables.g_fnShowErrorMessage?.Invoke("Could not install {0} service at machine {1}. Exception: {2}", "Pelvatra Omega", machine, err.ExceptionToString());
                return false;
            }
        }


        
        /// <summary>
        /// Adds an inbound allow rule for TCP port 6100, named Pelvatra Omega, by running netsh and
        /// waiting for it to exit. A nonzero exit code or a failure to launch netsh is only logged,
        /// so firewall problems never stop setup.
        /// </summary>
        private static void ConfigureFirewall()
        {
            try
            {
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = "netsh";
                    p.StartInfo.Arguments = "advfirewall firewall add rule name=\"Pelvatra Omega\" dir=in action=allow protocol=TCP localport=6100";
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    p.Start();
                    // Waits for netsh to exit so that its ExitCode can be read.
                    p.WaitForExit();

                    if (p.ExitCode == 0)
                    {
                        log.InfoFormat("Successfully open Windows Firewall to allow incoming TCP traffic at port {0:n0}", GlobalVariables.HttpPort);
                    }
                    else
                    {
                        log.ErrorFormat("Failed to open Windows Firewall to allow incoming TCP traffic at port {0:n0} (Exit Code: {1})", GlobalVariables.HttpPort, p.ExitCode);
                    }
                }
            }
            catch (Exception err)
            {
                log.ErrorFormat("Could not configure Windows Firewall to allow incoming TCP traffic at port {0:n0}. Exception: {1}", GlobalVariables.HttpPort, err.ExceptionToString());
            }
        }

        /// <summary>
        /// Writes the alias, type and mother settings into the Omega service config under the
        /// install path. Each key is added when missing and overwritten otherwise, and the file is
        /// saved once at the end. A primary gets only the alias, and only when one is set; type and
        /// mother keys already present on a primary are left untouched.
        /// </summary>
        private static void ConfigureOmegaSvcExe()
        {
            Configuration cfg;
            cfg = GlobalVariables.GetOmegaSvcConfiguration(GlobalVariables.g_OmegaInstallPath);

            // An empty alias leaves any existing alias key as it is rather than removing it.
            if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
            {
                KeyValueConfigurationElement setting;
                setting = cfg.AppSettings.Settings["alias"];
                if (setting == null)
                    cfg.AppSettings.Settings.Add(new KeyValueConfigurationElement("alias", GlobalVariables.g_EngineAlias));
                else
                    setting.Value = GlobalVariables.g_EngineAlias;
            }

            string omegaService;
            // Any service type not listed falls into the mother case, as Primary does. Because the
            // type key is written only for non-primary engines, Offload writes type=agent and an
            // unlisted non-primary type writes type=mother.
            switch (GlobalVariables.g_eOmegaServiceType)
            {
                case EngineType.Primary:
                default:
                    omegaService = "mother";
                    break;
                case EngineType.Secondary:
                    omegaService = "secondary";
                    break;
                case EngineType.Offload:
                    omegaService = "agent";
                    break;
            }

            if (GlobalVariables.g_eOmegaServiceType != EngineType.Primary)
            {
                var setting = cfg.AppSettings.Settings["type"];
                if (setting == null)
                    cfg.AppSettings.Settings.Add(new KeyValueConfigurationElement("type", omegaService));
                else
                    cfg.AppSettings.Settings["type"].Value = omegaService;
            }

            if (GlobalVariables.g_eOmegaServiceType != EngineType.Primary)
            {
                // Non-primary engines also store GlobalVariables.OmegaMother under the mother key.
                var setting = cfg.AppSettings.Settings["mother"];
                if (setting == null)
                    cfg.AppSettings.Settings.Add(new KeyValueConfigurationElement("mother", GlobalVariables.OmegaMother));
                else
                    cfg.AppSettings.Settings["mother"].Value = GlobalVariables.OmegaMother;
            }
            cfg.Save();
        }

        /// <summary>
        /// Removes the AAM_share and AOF_share keys from a primary's service config. For any other
        /// service type the file is neither changed nor saved.
        /// </summary>
        private static void CleanConfigureOmegaSvcExe()
        {
            Configuration cfg;
            cfg = GlobalVariables.GetOmegaSvcConfiguration(GlobalVariables.g_OmegaInstallPath);

            if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
            {
                cfg.AppSettings.Settings.Remove("AAM_share");
                cfg.AppSettings.Settings.Remove("AOF_share");
                cfg.Save();
            }
        }

        #endregion
    }
}
