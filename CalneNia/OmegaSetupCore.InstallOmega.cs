/*
 * Installs or upgrades the engine service on the local machine, working entirely through static
 * GlobalVariables state that earlier setup steps must have filled in. If a previous install
 * exists, it first resolves the SQL backend and database paths, upgrades peer engines listed in
 * the motor table, removes the GMSA executor services and stops the local service. On a fresh
 * non-Offload install, it instead points the database paths at the install folder and may delete
 * old database files. It then copies product files, installs GAC DLLs, prepares databases and
 * registry entries, and either installs and starts the Windows service or restarts the local and
 * peer services. Last, it writes a summary log, and any exception is rethrown as one
 * MyUserException naming the machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Microsoft.Win32;

using PelvatraCommon;
using PelvatraSetupCommon;
using PelvatraOmegaCommon;
using PelvatraGSOHelper;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// Takes no arguments and returns nothing; every input and output is a GlobalVariables
        /// field, so the setup options, paths and engine type must be set before the call. The
        /// steps run in a fixed order: the upgrade stop happens before file copying, file copying
        /// before database preparation, and registry configuration before the service is installed
        /// or started.
        /// </summary>
        public static void InstallOmega()
        {
            // This outer try catches every failure, including the ApplicationException and
            // MyUserException thrown further down, and turns each into one MyUserException that
            // carries the full exception text.
            try
            {
                // The unpacked setup source: product files, the OTHERS subfolder and every GAC DLL
                // are all read relative to this root.
                string sInputPath = GlobalVariables.InputPath;

                // This one list is later passed to CopyProductFiles and to every UpgradeOmega
                // call, so any entries added to it before those calls reach both of them.
                List<string> OmegaToCopyFiles = OmegaSetupHelper.GetCommonFiles(sInputPath, "OMEGA");

                // Need special treatment for un-encrypted SQLite databases
                UpdateSqliteCommonFiles(OmegaToCopyFiles);

                // Exactly one license text file is appended, chosen by the lite-license flag,
                // before any copy uses the list.
                if (GlobalVariables.g_bLiteLicense)
                    OmegaToCopyFiles.Add("SLA_Lite.txt");
                else
                    OmegaToCopyFiles.Add("SLA.txt");

                // The trailing backslash is needed because later lines join names straight onto
                // this string without Path.Combine; for example, C:\Omega becomes C:\Omega\, and
                // adding "wwwroot" gives C:\Omega\wwwroot.
                string sInstallPath = GlobalVariables.g_OmegaInstallPath + "\\";
                // The folder is created only when it is missing, and only that case reports
                // progress 20; a creation failure stops setup with the folder path and the cause.
                if (!Directory.Exists(sInstallPath))
                {
                    try
                    {
                        Directory.CreateDirectory(sInstallPath);
                        log.InfoFormat("Successfully created directory: {0}", sInstallPath);
                        GlobalVariables.g_fnShowProgress?.Invoke(
                            20,
                            "Created directory '" + sInstallPath + "'");
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(
                            string.Format("Failed to create directory {0} ({1})",
                                sInstallPath,
                                PelvatraCommon.ExceptionExtensions.ExceptionToString(ex)));
                    }
                }

                // This will dispose the m_Edmx models for this folder
                RalriTor.MyDbModelStore.RemoveEdmx(sInstallPath);

                // g_bOmegaInstalled picks upgrade or fresh install for the whole method; it is
                // tested again for share preparation, service executable configuration, common
                // values, service installation and the wording of the final log.
                if (GlobalVariables.g_bOmegaInstalled)
                {
                    #region Uninstall Omega
                    // Offload engines have no SQL backend of their own, so database resolution
                    // and peer upgrades are skipped for them.
                    if (GlobalVariables.g_eOmegaServiceType != EngineType.Offload)
                    {
                        // Key used to read the SQL settings; a Secondary engine reads the
                        // "@DAUGHTER" variant, matching the suffix used when the registry is
                        // written below.
                        string sKey = @"Software\Pelvatra\PELVATRA_OMEGA";
                        if (GlobalVariables.g_eOmegaServiceType == EngineType.Secondary)
                            sKey += "@DAUGHTER";

                        // A false result stops the upgrade here, before any database path is
                        // filled in and before any peer engine is touched.
                        if (!OmegaSetupHelper.GetSqlSettings(sKey, GlobalVariables.g_OmegaInstallPath))
                        {
                            throw new ApplicationException("Failed to determine SQL backend");
                        }

                        #region Check database and upgrade them
                        // Only an empty path is filled in, so a value already set is kept. For
                        // SQLite or SQL Server Compact, a Secondary engine takes
                        // GetOmegaDatabase() and any other engine builds the path from the AAM
                        // install folder. Any other SQL type leaves the path empty.
                        if (String.IsNullOrEmpty(GlobalVariables.g_AAM_Database))
                        {
                            if (GlobalVariables.g_SqlType == MySQLType.SQLITE)
                            {
                                if (GlobalVariables.g_eOmegaServiceType == EngineType.Secondary)
                                    GlobalVariables.g_AAM_Database = GlobalVariables.GetOmegaDatabase();
                                else
                                {
                                    // This does not seem to get called even in other sections so assume the path is valid
                                    if (string.IsNullOrEmpty(GlobalVariables.g_AAMInstallPath))
                                        throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AAMInstallPath");

                                    // Example: an AAM install path of D:\AAM gives D:\AAM\AAM.db.
                                    GlobalVariables.g_AAM_Database = GlobalVariables.g_AAMInstallPath + "\\AAM.db";
                                }
                            }
                            else if (GlobalVariables.g_SqlType == MySQLType.SqlServerCompact)
                            {
                                if (GlobalVariables.g_eOmegaServiceType == EngineType.Secondary)
                                    GlobalVariables.g_AAM_Database = GlobalVariables.GetOmegaDatabase();
                                else
                                {
                                    // This does not seem to get called even in other sections so assume the path is valid
                                    if (string.IsNullOrEmpty(GlobalVariables.g_AAMInstallPath))
                                        throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AAMInstallPath");

                                    // Same rule as the SQLite branch; only the file extension
                                    // changes to .sdf.
                                    GlobalVariables.g_AAM_Database = GlobalVariables.g_AAMInstallPath + "\\AAM.sdf";
                                }
                            }
                        }

                        // The AOF database path is resolved by the same rules as the AAM path
                        // above, with the AOF install folder and AOF file names.
                        if (String.IsNullOrEmpty(GlobalVariables.g_AOF_Database))
                        {
                            if (GlobalVariables.g_SqlType == MySQLType.SQLITE)
                            {
                                if (GlobalVariables.g_eOmegaServiceType == EngineType.Secondary)
                                    GlobalVariables.g_AOF_Database = GlobalVariables.GetOmegaDatabase();
                                else
                                {
                                    // This does not seem to get called even in other sections so assume the path is valid
                                    if (string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath))
                                        throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AOFInstallPath");

                                    GlobalVariables.g_AOF_Database = GlobalVariables.g_AOFInstallPath + "\\AOF.db";
                                }
                            }
                            else if (GlobalVariables.g_SqlType == MySQLType.SqlServerCompact)
                            {
                                if (GlobalVariables.g_eOmegaServiceType == EngineType.Secondary)
                                    GlobalVariables.g_AOF_Database = GlobalVariables.GetOmegaDatabase();
                                else
                                {
                                    // This does not seem to get called even in other sections so assume the path is valid
                                    if (string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath))
                                        throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AOFInstallPath");

                                    GlobalVariables.g_AOF_Database = GlobalVariables.g_AOFInstallPath + "\\AOF.sdf";
                                }
                            }
                        }
                        #endregion

                        // Need to ensure that CopiaObject is valid before DoUpgrade
                        InitializeCOPIA();
                        // Called with true immediately after InitializeCOPIA and before the first
                        // query of the motor table below, which reads both the cluster name and
                        // the peer list from it.
                        PelvatraGSO_DAL.PelvatraGSO_COPIA.CheckObjectDB<PelvatraGSO_DATA.Models.OmegaMotorTable>(true);

                        // The cluster name is filled in only when it is empty and only for Primary
                        // or Secondary engines. It comes from the first motor row; a missing row
                        // or an empty cluster value leaves it unchanged.
                        if (String.IsNullOrEmpty(GlobalVariables.g_ClusterName))
                        {
                            if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary || GlobalVariables.g_eOmegaServiceType == EngineType.Secondary)
                            {
                                // Make sure that the input SetupCfg.xml got the cluster set (for input .zip file cluster wont be set)
                                PelvatraGSO_DATA.Models.OmegaMotorTable eOmega = PelvatraGSO_DAL.PelvatraGSO_COPIA.Query<PelvatraGSO_DATA.Models.OmegaMotorTable>().FirstOrDefault();
                                // The null-conditional covers an empty table, where FirstOrDefault
                                // returns null and eOmega.cluster is never read.
                                if (!String.IsNullOrEmpty(eOmega?.cluster))
                                    GlobalVariables.g_ClusterName = eOmega.cluster;
                            }
                        }

                        // Check if we should do DoUpgrade (Not for OmegaDaughter, that will be upgraded from it's parent server)
                        if (!GlobalVariables.g_bSingleUpgrade)
                        {
                            // Peer upgrades run only when g_bSingleUpgrade is false, and since
                            // this block sits inside the non-Offload check, Offload engines never
                            // upgrade peers.
                            GlobalVariables.g_fnShowProgress?.Invoke(1, "Querying {0} installed Pooled Generators...", new object[] {
                                "Pelvatra Omega"
                            });

                            try
                            {
                                using (PelvatraGSO_DATA.PelvatraGSO_DataContext dc = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext())
                                {
                                    // ToList reads the whole projection before the loop starts, so
                                    // each UpgradeOmega call works from a fixed list instead of an
                                    // open query on dc.
                                    foreach (var engine in dc.omegamotors.Select(m => new { m.name, netbios = m.NETBIOS, m.home_path, m.share, m.version }).ToList())
                                    {
                                        // The local engine is skipped by a case-insensitive name
                                        // compare. A peer is upgraded when the force flag is set
                                        // or when its recorded version differs from
                                        // ProductVersion. Only inequality is tested, so a peer on
                                        // an older version and a peer on a newer version both
                                        // qualify.
                                        if (string.Compare(engine.name, GlobalVariables.EngineName, true) != 0)
                                        {
                                            // Upgrade if force to upgrade all engines
                                            if (GlobalVariables.g_forceUpgradeAllEngine || (engine.version != GlobalVariables.ProductVersion))
                                            {
                                                UpgradeOmega(engine.name, engine.netbios, engine.home_path, engine.share, OmegaToCopyFiles);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure in this block, including one thrown inside
                                // UpgradeOmega for a peer, is reported as a failure to read the
                                // engine database, and the remaining peers are not upgraded.
                                throw new ApplicationException(string.Format("Could not read engine database. Error: {0}", PelvatraCommon.ExceptionExtensions.ExceptionToString(ex)));
                            }
                        }
                    }

                    // Always uninstall the GMSA executors when upgrade/uninstall since it will be reinstall after service is starting later
                    GlobalVariables.g_fnShowProgress?.Invoke(1, "Uninstall Pelvatra Omega GMSA Executor services");
                    // The GMSA executors are removed on every upgrade, including Offload
                    // engines, because they are reinstalled once the service starts.
                    GMSAExecutorExtension.UninstallAllGMSAServices(GlobalVariables.g_EngineAlias);

                    // The local service is stopped only after the peers have been handled and the
                    // GMSA services removed.
                    GlobalVariables.g_fnShowProgress?.Invoke(
                        5,
                        "Stopping Windows service '" + GlobalVariables.OmegaServiceDisplayName + "'");

                    log.InfoFormat("Stopping {0} at machine {1}...", GlobalVariables.OmegaServiceDisplayName, System.Environment.MachineName);
                    PelvatraWin32APIHelper.ServiceInstaller.StopService(
                        System.Environment.MachineName,
                        GlobalVariables.OmegaServiceName,
                        true);
                    // Waits the fixed pause after the stop before the model store is released and
                    // files are overwritten below.
                    Thread.Sleep(Constants.PauseAfterServiceStopped);

                    GlobalVariables.g_fnShowProgress?.Invoke(
                        10,
                        "Stopped Windows service '" + GlobalVariables.OmegaServiceDisplayName + "'");

                    log.InfoFormat("Successfully stopped {0} at machine {1}", GlobalVariables.OmegaServiceDisplayName, System.Environment.MachineName);
                    #endregion
                }
                else if (GlobalVariables.g_eOmegaServiceType != EngineType.Offload)
                {
                    // For a fresh non-Offload install, the database paths are fixed to files
                    // inside the install folder, and g_SqlDatabase and g_Omega_Database both get
                    // the same engine database path.
                    if (GlobalVariables.g_SqlType == MySQLType.SQLITE)
                    {
                        GlobalVariables.g_SqlDatabase = GlobalVariables.g_Omega_Database = GlobalVariables.g_OmegaInstallPath + "\\PelvatraOmega.db";

                        // Only delete this database if we are starting with a new one and the file exist
                        if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_Omega_Database) && GlobalVariables.g_bCleanDatabase)
                        {
                            // A file that cannot be deleted stops setup instead of being reused.
                            try { File.Delete(GlobalVariables.g_SqlDatabase); }
                            catch (Exception ex) { throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_SqlDatabase, ExceptionExtensions.ExceptionSimpleToString(ex)); }
                        }

                        // The SIEM database follows the same deletion rule: the first-motor flag,
                        // the file's existence and the clean flag must all be true.
                        GlobalVariables.g_SIEM_Database = GlobalVariables.g_OmegaInstallPath + "\\PelvatraSIEMComplete.db";
                        if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_SIEM_Database) && GlobalVariables.g_bCleanDatabase)
                        {
                            try { File.Delete(GlobalVariables.g_SIEM_Database); }
                            catch (Exception ex) { throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_SIEM_Database, ExceptionExtensions.ExceptionSimpleToString(ex)); }
                        }
                    }
                    else if (GlobalVariables.g_SqlType == MySQLType.SqlServerCompact)
                    {
                        // Mirrors the SQLite branch with .sdf names; any other SQL type leaves all
                        // three paths unchanged.
                        GlobalVariables.g_SqlDatabase = GlobalVariables.g_Omega_Database = GlobalVariables.g_OmegaInstallPath + "\\PelvatraOmega.sdf";
                        // Only delete this database if we are starting with a new one and the file exist
                        if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_SqlDatabase) && GlobalVariables.g_bCleanDatabase)
                        {
                            try { File.Delete(GlobalVariables.g_SqlDatabase); }
                            catch (Exception ex) { throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_SqlDatabase, ExceptionExtensions.ExceptionSimpleToString(ex)); }
                        }

                        GlobalVariables.g_SIEM_Database = GlobalVariables.g_OmegaInstallPath + "\\PelvatraSIEMComplete.sdf";
                        if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_SIEM_Database) && GlobalVariables.g_bCleanDatabase)
                        {
                            try { File.Delete(GlobalVariables.g_SIEM_Database); }
                            catch (Exception ex) { throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_SIEM_Database, ExceptionExtensions.ExceptionSimpleToString(ex)); }
                        }
                    }

                    // Fresh installs initialize the data layer here, and upgrades do it in the
                    // branch above before the motor table query; Offload installs never call
                    // InitializeCOPIA in this method.
                    InitializeCOPIA();
                }

                // Install AAM (if not already installed)
                if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
                {
                    // Only Primary engines install AAM and AOF, and each one adds 15 to
                    // g_BaseProgressPer, 30 in total.
                    InstallAAM();
                    GlobalVariables.g_BaseProgressPer += 15;
                    InstallAOF();
                    GlobalVariables.g_BaseProgressPer += 15;
                }

                #region Install Files
                if (!GlobalVariables.g_bOmegaInstalled)
                {
                    // The share is prepared only on a fresh install; GetDomainUsersShareACE
                    // supplies the read and full-access account lists, which are passed as arrays.
                    GetDomainUsersShareACE(out List<string> readAccounts, out List<string> fullAccounts);

                    PelvatraCommon.Utilities.PrepareShareFolder(
                        GlobalVariables.g_OmegaInstallPath,
                        GetOmegaShare(),
                        "Pelvatra Omega share",
                        readAccounts.ToArray(),
                        fullAccounts.ToArray());
                }

                // Make sure not to hold it by any other process after Pelvatra Omega Service is stopped
                RalriTor.MyDbModelStore.RemoveEdmx(sInstallPath);

                // Make sure to remove old upgrade registry file if any
                try { File.Delete(Path.Combine(sInstallPath, "package.patch")); } catch { }

                // Gets the same g_OmegaVersion value that IsFileNotToCopy receives below and that
                // the upgrade version check compares later.
                OmegaSetupHelper.CopyProductFiles("OMEGA", sInstallPath, OmegaToCopyFiles, GlobalVariables.g_OmegaVersion);

                // These files are not in OmegaToCopyFiles. Each is copied from the OTHERS
                // subfolder unless IsFileNotToCopy excludes it for this install path and version.
                List<string> AlwaysCopy = new List<string>() { "PelvatraServiceWrapper.exe", "PelvatraServiceWrapper.exe.config", "nginx-1.17.10.zip", @"PelvatraOmegaWIAProxy_bin.zip" };
                foreach (string fileName in AlwaysCopy)
                {
                    // Copying with overwrite set to true replaces existing files; a missing source
                    // file throws and ends the install through the outer catch.
                    if (!OmegaSetupHelper.IsFileNotToCopy(fileName, sInstallPath, GlobalVariables.g_OmegaVersion))
                        File.Copy(sInputPath + "\\OTHERS\\" + fileName, sInstallPath + fileName, true);
                }

                // Only Primary engines clear wwwroot; other engine types keep its contents.
                if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
                {
                    //Remove the asp.net content in previous wwwroot
                    OmegaSetupHelper.ClearDirectory(sInstallPath + "wwwroot", true);
                }

                // Make sure to remove outdated MSGraph Identity dll
                {
                    // An existing copy of this DLL is deleted, and a failed delete is ignored;
                    // ExtractMSGraphEmailDll then runs against the same folder.
                    string msGraphIdentityDll = Path.Combine(sInstallPath, "Microsoft.Identity.Client.dll");
                    if (File.Exists(msGraphIdentityDll))
                    {
                        try { File.Delete(msGraphIdentityDll); } catch { }
                    }
                }
                ExtractMSGraphEmailDll(sInstallPath);

                // The folder name is joined straight onto sInstallPath, which works only because
                // of its trailing backslash: C:\Omega\ gives C:\Omega\.local-chromium.
                OmegaSetupHelper.ClearDirectory($"{sInstallPath}.local-chromium", true);

                // A fresh install configures both service executables; an upgrade only calls
                // CleanConfigureOmegaSvcExe.
                if (!GlobalVariables.g_bOmegaInstalled)
                {
                    ConfigureOmegaSvcExe();
                    ConfigureOmegaSvcMainExe();
                }
                else
                {
                    CleanConfigureOmegaSvcExe();
                }

                #endregion

                #region Install GAC DLL
                // A GAC failure is shown through g_fnDisplayMessage and does not stop the install.
                // Because the try wraps the whole loop, the first failing DLL also ends the loop,
                // so later entries in GacDlls are not installed.
                try
                {
                    System.EnterpriseServices.Internal.Publish p = new System.EnterpriseServices.Internal.Publish();
                    foreach (string dll in GacDlls)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(50, "Installing GAC DLL: " + dll);
                        // Each DLL path is built from the input root, not from the OTHERS
                        // subfolder.
                        string sDllPath = Path.Combine(sInputPath, dll);
                        p.GacInstall(sDllPath);
                        log.InfoFormat("Successfully installed {0} to GAC", dll);
                    }
                }
                catch (Exception ex)
                {
                    GlobalVariables.g_fnDisplayMessage("Failed to install GAC Dlls ({0})", ExceptionExtensions.ExceptionToString(ex));
                }
                #endregion

                #region Prepare Database
                // Databases are prepared only for the Install and Upgrade operations. Other
                // operations leave them untouched.
                if ((GlobalVariables.g_operation == PelvatraSetupCommon.SetupOper.INSTALL) ||
                    (GlobalVariables.g_operation == PelvatraSetupCommon.SetupOper.UPGRADE))
                {
                    // Offload engines skip database preparation completely.
                    if (GlobalVariables.g_eOmegaServiceType != EngineType.Offload)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(51, "Preparing Pelvatra Omega SQL database...");

                        // Only true for installing the very 1st Pooled engine!
                        // GlobalVariables.g_bFirstMotor will not be detected correctly when all server are removed from the NodeIndexTable
                        // But in case db file still exist anywhere, bCleanDatabase will already detect and do clean anyway
                        bool bClean = (GlobalVariables.g_operation == PelvatraSetupCommon.SetupOper.INSTALL) && GlobalVariables.g_bFirstMotor && GlobalVariables.g_bCleanDatabase;

                        // A Secondary engine initializes the AAM data layer and prepares the
                        // shared database before its own; Primary engines go straight to
                        // PrepareOmegaDatabase.
                        if (GlobalVariables.g_eOmegaServiceType == EngineType.Secondary)
                        {
                            InitializeAAMCOPIA();
                            PrepareShareDatabase(bClean, bOmegaDaughter: true);
                        }

                        PrepareOmegaDatabase(bClean);

                        // Only for Upgrade from a version older than 2.2.2409.13: existing
                        // workflows get the new field reset to null.
                        if ((GlobalVariables.g_operation == PelvatraSetupCommon.SetupOper.UPGRADE) &&
                            (Utilities.CompareOmegaVersion(GlobalVariables.g_OmegaVersion, "2.2.2409.13") < 0))
                        {
                            // Initialize status of new field for existing workflows
                            using (PelvatraOmega_DATA.PelvatraOmega_DataContext dc = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext())
                            {
                                // Each workflow row has the field set to null, and SaveChanges
                                // runs after every row, so a failure partway through leaves the
                                // earlier rows already saved.
                                foreach (var wf in dc.omegaworkflows.ToList())
                                {
                                    wf.final_status_one_up_all_up = null;
                                    dc.SaveChanges();
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Prepare registry
                // Registry entries are written only for the Install operation. A secondary
                // generator gets the "@DAUGHTER" suffix, as on the read side.
                if (GlobalVariables.g_operation == PelvatraSetupCommon.SetupOper.INSTALL)
                {
                    // Always update registry
                    GlobalVariables.g_fnShowProgress?.Invoke(80, "Configuring product system registry entries...");

                    // Unlike the read side above, only the bare key name is passed here, without
                    // the Software path prefix.
                    string sKey = "PELVATRA_OMEGA";
                    if (GlobalVariables.g_eOmegaServiceType == EngineType.Secondary)
                        sKey += "@DAUGHTER";

                    // For Offload this is going to only update EngineName and NETBIOS properties
                    bool bUpdateCommonSQLValues = (GlobalVariables.g_eOmegaServiceType == EngineType.Offload);

                    // When an engine database path is set, g_SqlDatabase is set to it just before
                    // ConfigureProducts. Offload installs set no engine database in this method
                    // and keep whatever g_SqlDatabase already holds.
                    if (!string.IsNullOrEmpty(GlobalVariables.g_Omega_Database))
                    {
                        GlobalVariables.g_SqlDatabase = GlobalVariables.g_Omega_Database;
                    }

                    // A false result is logged as fatal and stops setup before the service is
                    // installed or started.
                    if (!OmegaSetupHelper.ConfigureProducts(GlobalVariables.g_OmegaInstallPath, sKey, false, bUpdateCommonSQLValues))
                    {
                        log.Fatal("Could not configure product registry entries");
                        throw new ApplicationException("Product configuration failed");
                    }
                }
                #endregion

                if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
                {
                    #region Update Common SQL values
                    // ALLOWED_SYSTEM_EVENTS is set to "{default}" only on a fresh install, so an
                    // upgrade keeps the existing value.
                    if (!GlobalVariables.g_bOmegaInstalled)
                    {
                        Helper.SetCommonMobarStringValue("ALLOWED_SYSTEM_EVENTS", "{default}");
                    }

                    // The monitoring flag is written on every Primary install and upgrade, as 1
                    // when enabled and 0 when not.
                    Helper.SetCommonMobarIntValue("PELVATRA_FREE_MONITORING", PelvatraSetupCommon.GlobalVariables.g_EnablePelvatraFreeMonitoring ? 1 : 0);
                    GlobalVariables.g_fnShowProgress?.Invoke(90, "*** Enabled Pelvatra Free Auto-Monitoring feature");
                    #endregion
                }

                if (!GlobalVariables.g_bOmegaInstalled)
                {
                    #region New Install
                    GlobalVariables.g_fnShowProgress?.Invoke(95, "Installing Windows service '" + GlobalVariables.OmegaServiceDisplayName + "'...");

                    // Install and start Pelvatra Omega Windows Service
                    string sExePath = GlobalVariables.g_OmegaInstallPath + "\\PelvatraOmegaSvc.exe";           // New Service

                    // With GMSA, a trailing "$" is added if it is missing and no password is
                    // passed. Example: "svcOmega" becomes "svcOmega$", and "svcOmega$" stays as it
                    // is; without GMSA, the account and password are used unchanged.
                    string omegaUserName = (GlobalVariables.g_bUseGMSA && !GlobalVariables.g_ServiceAcct.EndsWith("$")) ? GlobalVariables.g_ServiceAcct + "$" : GlobalVariables.g_ServiceAcct;
                    string omegaUserPassword = GlobalVariables.g_bUseGMSA ? null : GlobalVariables.g_ServicePassword;

                    // Always Grant Log On As A Service for PelvatraServiceAcct
                    PelvatraWin32APIHelper.AssignUserRights.GrantLogonAsServiceRights(omegaUserName);

                    // Installs the service on the local machine under the account computed above
                    // and starts it, with confirmStart set to true.
                    PelvatraWin32APIHelper.ServiceInstaller.InstallAndStart(
                        System.Environment.MachineName,
                        GlobalVariables.OmegaServiceName,
                        GlobalVariables.OmegaServiceDisplayName,
                        sExePath,
                        GlobalVariables.OmegaServiceDescription,
                        omegaUserName,
                        omegaUserPassword,
                        3,
                        false,
                        true,
                        30,
                        confirmStart: true);
                    #endregion
                }
                else
                {
                    #region Upgrade
                    // On upgrade, log-on rights are granted only when a service account is known,
                    // using the same "$" rule as a fresh install; an empty account skips the
                    // grant.
                    if (!string.IsNullOrEmpty(GlobalVariables.g_ServiceAcct))
                    {
                        // Upgrade without chaning account

                        // Always Grant Log On As A Service for PelvatraServiceAcct
                        PelvatraWin32APIHelper.AssignUserRights.GrantLogonAsServiceRights((GlobalVariables.g_bUseGMSA && !GlobalVariables.g_ServiceAcct.EndsWith("$")) ? GlobalVariables.g_ServiceAcct + "$" : GlobalVariables.g_ServiceAcct);
                    }

                    // The local service is started by its name whether or not the rights grant
                    // above ran.
                    string sSvc = GlobalVariables.OmegaServiceName;

                    // Single engine upgrade
                    PelvatraWin32APIHelper.ServiceInstaller.StartService(
                            System.Environment.MachineName,
                            sSvc,
                            true,
                            30);

                    // Peers are restarted only when this engine is not Offload and
                    // g_bSingleUpgrade is false, the same conditions that guard the peer upgrades
                    // earlier.
                    if ((GlobalVariables.g_eOmegaServiceType != EngineType.Offload) && (!GlobalVariables.g_bSingleUpgrade))
                    {
                        // Upgrade all from this secondary server (Not for Offload engines, they are upgraded from it's parent server)
                        try
                        {
                            using (PelvatraGSO_DATA.PelvatraGSO_DataContext dc = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext())
                            {
                                foreach (var engine in dc.omegamotors.Select(m => new { m.name, netbios = m.NETBIOS, m.home_path, m.share, m.version }).ToList())
                                {
                                    if (string.Compare(engine.name, GlobalVariables.EngineName, true) != 0)
                                    {
                                        // How host and alias are chosen: name "ALPHA" with no
                                        // NETBIOS gives host ALPHA and no alias; NETBIOS "alpha"
                                        // gives the same, since the compare ignores case; NETBIOS
                                        // "SRV01" gives host SRV01 and alias ALPHA.
                                        string sHost, sAlias;
                                        if (String.IsNullOrEmpty(engine.netbios))
                                        {
                                            sHost = engine.name;
                                            sAlias = string.Empty;
                                        }
                                        else if (string.Compare(engine.netbios, engine.name, true) == 0)
                                        {
                                            sHost = engine.name;
                                            sAlias = string.Empty;
                                        }
                                        else
                                        {
                                            sHost = engine.netbios;
                                            sAlias = engine.name;
                                        }

                                        // The service base name comes from this machine's engine
                                        // type, not the peer's; the alias is passed to both name
                                        // builders, so an empty alias is used for peers whose host
                                        // is their own name.
                                        string sSvcGen = PelvatraCommon.Utilities.GetServiceInternalString((GlobalVariables.g_eOmegaServiceType == EngineType.Secondary) ? "PelvatraSecondaryGeneratorService" : "PelvatraOmegaService", sAlias);
                                        string sSvcGenDisplayName = PelvatraCommon.Utilities.GetServiceDisplayString((GlobalVariables.g_eOmegaServiceType == EngineType.Secondary) ? "Pelvatra Omega Secondary Generator" : "Pelvatra Omega", sAlias);

                                        PelvatraWin32APIHelper.ServiceInstaller.StartService(sHost, sSvcGen, true, 30);
                                        GlobalVariables.g_fnShowProgress?.Invoke(99, "Started Windows service '" + sSvcGenDisplayName + "' at " + sHost);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while reading the table or starting any peer stops the
                            // remaining restarts and ends setup through the outer catch.
                            throw new ApplicationException(string.Format("Could not read engine database. Error: {0}", PelvatraCommon.ExceptionExtensions.ExceptionToString(ex)));
                        }
                    }
                    #endregion
                }

                GlobalVariables.g_fnShowProgress?.Invoke(100, "Started Windows service '" + GlobalVariables.OmegaServiceDisplayName + "'");

                // The summary is built as a separator, an input-file line when g_ParentPath is
                // set, the success line, any upload details, and a closing separator.
                string sLog = LogSeparator + Environment.NewLine + Environment.NewLine;

                if (!String.IsNullOrEmpty(GlobalVariables.g_ParentPath))
                    sLog += string.Format("Input file: {0}", GlobalVariables.g_ParentPath);

                // The placeholders are used out of order. Example: on upgrade this gives
                // "Successfully upgraded <display name> at machine <machine name>".
                sLog += Environment.NewLine + string.Format(
                    "Successfully {2} {0} at machine {1}",
                    GlobalVariables.OmegaServiceDisplayName,
                    System.Environment.MachineName,
                    GlobalVariables.g_bOmegaInstalled ? "upgraded" : "installed");

                //Upload installation log
                if (PelvatraSetupCommon.GlobalVariables.g_EmailLog && !String.IsNullOrEmpty(PelvatraSetupCommon.GlobalVariables.g_LicenseCompany))
                {
                    // The upload runs only when email logging is on and a license company is set.
                    // An upload failure is logged as an error and does not fail the install; the
                    // summary then has no upload or link lines.
                    try
                    {
                        string sfile, sLink;
                        EmailSetupLog(out sfile, out sLink);
                        sLog += Environment.NewLine + $"Upload completed: {sfile}";
                        sLog += Environment.NewLine + $"Download link: {sLink}";
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Failed to upload SETUP log. Exception: {0}", PelvatraCommon.ExceptionExtensions.ExceptionSimpleToString(ex));
                    }
                }

                sLog += Environment.NewLine + Environment.NewLine + LogSeparator;
                log.Info(sLog);
            }
            catch (Exception ex)
            {
                // The wrapped message gives the product and the machine name, with the full text
                // of the inner exception.
                throw new MyUserException(
                    "Could not install {0} at machine {1}. Exception: {2}",
                    "Pelvatra Omega",
                    System.Environment.MachineName,
                    PelvatraCommon.ExceptionExtensions.ExceptionToString(ex));
            }
        }
    }
}
