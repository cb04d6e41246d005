/*
 * Uninstalls the alert mechanism component from this machine, but only when the global flag marks
 * it as installed, and reports progress percentages through an optional callback. The Windows
 * service is removed for every service type except AAMService. The engine's database record is
 * deleted for StandaloneAAMService and AAMService. The product registry entries, the network share
 * and the install folder are then deleted, and the outcome is logged. A folder that cannot be
 * deleted is queued in a shared list, and any other failure is rethrown as a user exception that
 * carries the original exception text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data.SqlClient;
using System.Security.Principal;
using PelvatraAtlas_DATA;
using PelvatraAtlas_DAL;
using PelvatraCommon;
using RalriTor;
using PelvatraGSO_DATA;
using PelvatraGSO_DAL;
using PelvatraOmega_DAL;
using PelvatraOmega_DATA;
using PelvatraSIEM_DATA;
using PelvatraSIEM_DAL;
using PelvatraWin32APIHelper;
using log4net;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// All inputs come from GlobalVariables, so the install flag, service type, install path,
        /// service names and engine name must be set before this is called.
        /// </summary>
        public static void UninstallAAM()
        {
            try
            {
                #region remove AAM installed on this machine before this operation
                if (GlobalVariables.g_bAAMInstalled)
                {
                    //try to remove the service
                    if (GlobalVariables.g_eAAMServiceType != AAMCommon.AAMServiceType.AAMService)
                    {
                        // Progress goes from 1 to 30 around this single uninstall call. For
                        // AAMService the progress skips straight to 45 because no Windows service
                        // is removed here.
                        GlobalVariables.g_fnShowProgress?.Invoke(1, $"Removing Windows service '{GlobalVariables.AAMServiceDisplayName}'");
                        ServiceInstaller.Uninstall(Environment.MachineName, GlobalVariables.AAMServiceName);
                        GlobalVariables.g_fnShowProgress?.Invoke(30, $"Removed Windows service '{GlobalVariables.AAMServiceDisplayName}'");
                    }
                    if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.StandaloneAAMService ||
                        GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.AAMService)
                    {
                        // The database is touched only for StandaloneAAMService and AAMService, and
                        // only when the server settings can be read from the component's registry
                        // key under its install path.
                        if (PelvatraSetupCommon.OmegaSetupHelper.GetSqlSettings(@"Software\Pelvatra\PELVATRA_ALERT_MECHANISM",
                            GlobalVariables.g_AAMInstallPath))//read server name and Catalog
                        {
                            // Failure to reach the database or remove the engine record is
                            // swallowed, so the uninstall continues with the registry and
                            // file steps.
                            try
                            {
                                // Runs before a context is opened from PelvatraGSO_COPIA, after
                                // the SQL settings were read above.
                                InitializeAAMCOPIA();
                                using (var context = PelvatraGSO_COPIA.GetDbContext())
                                {
                                    // Only the first record whose name equals EngineName is
                                    // removed, and any duplicates stay. If no record matches,
                                    // nothing is saved.
                                    var omegaMotor = context.omegamotors.Where(e => e.name == GlobalVariables.EngineName).FirstOrDefault();

                                    if (omegaMotor != null)
                                    {
                                        context.omegamotors.Remove(omegaMotor);
                                        context.SaveChanges();
                                    }
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                    //delete INIT KEY and INSTALLED PATH key from registry
                    GlobalVariables.g_fnShowProgress?.Invoke(45, "Removing product system registry entries...");
                    // Uses the same component key name that was read for the SQL settings, keyed
                    // by the same install path.
                    PelvatraSetupCommon.OmegaSetupHelper.ConfigureProducts(GlobalVariables.g_AAMInstallPath,
                        @"PELVATRA_ALERT_MECHANISM", true, false);
                    GlobalVariables.g_fnShowProgress?.Invoke(50, $"Removed");
                    //delete directory
                    GlobalVariables.g_fnShowProgress?.Invoke(55, "Deleting product files...");

                    // The share from GetAAMShare is removed before the recursive directory delete
                    // below.
                    PelvatraCommon.Utilities.DeleteShareFolder(GetAAMShare());

                    try
                    {
                        // A recursive delete. If it fails, the uninstall is not aborted: the path
                        // is logged at debug level and added to g_PostUninstallFolders, and
                        // progress still reports 90 with the files as deleted.
                        Directory.Delete(GlobalVariables.g_AAMInstallPath, true);
                    }
                    catch (Exception ex)
                    {
                        log.DebugFormat(@"Could not delete directory: {0} ({1})",
                            GlobalVariables.g_AAMInstallPath, ex.ExceptionToString());
                        GlobalVariables.g_PostUninstallFolders.Add(GlobalVariables.g_AAMInstallPath);
                    }

                    GlobalVariables.g_fnShowProgress?.Invoke(90, $"Deleted product files in folder '{GlobalVariables.g_AAMInstallPath}'");
                    log.InfoFormat("Successfully uninstalled {0} service at machine {1}",
                        GlobalVariables.AAMServiceDisplayName, Environment.MachineName);
                }
                else
                {
                    // When the component is not installed, this only logs. No progress is reported
                    // and no exception is raised.
                    log.InfoFormat("{0} service is not installed at machine {1}",
                        GlobalVariables.AAMServiceDisplayName, Environment.MachineName);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Catches any exception not swallowed above, such as a failure in the service
                // uninstall, the registry step or the share delete. Because the original exception
                // is turned into text, callers see only MyUserException and not the original type.
                throw new MyUserException("Failed to uninstall {0} service. Exception: {1}",
                    GlobalVariables.AAMServiceDisplayName, ex.ExceptionToString());
            }
        }
    }
}
