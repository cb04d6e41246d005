using System;
using System.Reflection;
using System.ServiceProcess;
using log4net;
using PelvatraCommon;
using PelvatraWin32APIHelper;

namespace PelvatraSetupCommon
{
    public static class GMSAExecutorExtension
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Removes the GMSA executor services of an engine (PelvatraGMSAExecutor[@alias]_account)
        /// from a machine, the local one when machine is empty. The engine installs them again
        /// when it starts. Failures are logged only.
        /// </summary>
        public static void UninstallAllGMSAServices(string alias, string machine = null)
        {
            if (string.IsNullOrEmpty(machine))
                machine = Environment.MachineName;

            string prefix = Utilities.GetServiceInternalString("PelvatraGMSAExecutor", alias) + "_";
            try
            {
                foreach (ServiceController service in ServiceController.GetServices(machine))
                {
                    if (service.ServiceName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        ServiceInstaller.Uninstall(machine, service.ServiceName);
                        log.InfoFormat("Removed GMSA executor service {0} at machine {1}", service.ServiceName, machine);
                    }
                }
            }
            catch (Exception ex)
            {
                log.WarnFormat("Could not remove GMSA executor services at machine {0}: {1}", machine, ex.ExceptionSimpleToString());
            }
        }
    }
}
