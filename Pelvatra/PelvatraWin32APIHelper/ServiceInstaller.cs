/*
 * Manages Windows services on a local or remote machine through the Service Control Manager. It
 * uses advapi32 for configuration, creation and deletion, and ServiceController for status, start
 * and stop. Configuration calls go through WithService, which opens the manager and then the
 * service with the access the caller needs, runs a callback on the service handle, and closes both
 * handles even when the callback throws. InstallAndStart creates a service, sets its description,
 * restart-on-failure actions and optional delayed start, then starts it. Uninstall checks that the
 * service exists, then stops it and waits before deleting it. Failed native calls become
 * Win32Exception with the last Win32 error.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace PelvatraWin32APIHelper
{
    /// <summary>
    /// What GetServiceInfo reads from a service's configuration.
    /// </summary>
    public class ServiceInfo
    {
        /// <summary>
        /// Account the service logs on as, as the Service Control Manager reports it.
        /// </summary>
        public string startName;
        /// <summary>
        /// The service's program, without quotes or arguments.
        /// </summary>
        public string binaryPathName;
    }

    /// <summary>
    /// Windows services on a machine, through its Service Control Manager. Where there is none,
    /// the calls throw as ServiceController does (PlatformNotSupportedException).
    /// </summary>
    public static class ServiceInstaller
    {
        private const uint SC_MANAGER_CONNECT = 0x0001;
        private const uint SC_MANAGER_ENUMERATE_SERVICE = 0x0004;
        private const uint SC_MANAGER_ALL_ACCESS = 0xF003F;
        private const uint SERVICE_QUERY_CONFIG = 0x0001;
        private const uint SERVICE_CHANGE_CONFIG = 0x0002;
        /// <summary>
        /// Passed for a numeric setting of ChangeServiceConfig to leave it unchanged; null strings
        /// do the same for the string settings.
        /// </summary>
        private const uint SERVICE_NO_CHANGE = 0xFFFFFFFF;
        private const uint SC_MANAGER_CREATE_SERVICE = 0x0002;
        private const uint SERVICE_ALL_ACCESS = 0xF01FF;
        private const uint DELETE = 0x10000;
        private const uint SERVICE_WIN32_OWN_PROCESS = 0x10;
        private const uint SERVICE_AUTO_START = 0x2;
        private const uint SERVICE_ERROR_NORMAL = 0x1;
        private const int SERVICE_CONFIG_DESCRIPTION = 1;
        private const int SERVICE_CONFIG_FAILURE_ACTIONS = 2;
        private const int SERVICE_CONFIG_DELAYED_AUTO_START_INFO = 3;
        private const int SC_ACTION_RESTART = 1;

        /// <summary>
        /// Field order and types must match the native QUERY_SERVICE_CONFIG, because PtrToStructure
        /// reads it straight from the buffer that QueryServiceConfig fills. The string fields point
        /// into that same buffer, so they are copied into managed strings before the buffer is
        /// freed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct QUERY_SERVICE_CONFIG
        {
            public uint dwServiceType;
            public uint dwStartType;
            public uint dwErrorControl;
            public string lpBinaryPathName;
            public string lpLoadOrderGroup;
            public uint dwTagId;
            public string lpDependencies;
            public string lpServiceStartName;
            public string lpDisplayName;
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr OpenSCManager(string machineName, string databaseName, uint desiredAccess);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string serviceName, uint desiredAccess);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool QueryServiceConfig(IntPtr hService, IntPtr lpServiceConfig, int cbBufSize, out int pcbBytesNeeded);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool ChangeServiceConfig(IntPtr hService, uint serviceType, uint startType, uint errorControl, string binaryPathName,
            string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password, string displayName);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CloseServiceHandle(IntPtr hSCObject);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateService(IntPtr hSCManager, string serviceName, string displayName, uint desiredAccess, uint serviceType, uint startType,
            uint errorControl, string binaryPathName, string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DeleteService(IntPtr hService);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool ChangeServiceConfig2(IntPtr hService, int infoLevel, IntPtr info);

        /// <summary>
        /// Native layout of the failure-action settings; lpsaActions points to cActions pairs of
        /// action type and delay in milliseconds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SERVICE_FAILURE_ACTIONS
        {
            public int dwResetPeriod;
            public string lpRebootMsg;
            public string lpCommand;
            public int cActions;
            public IntPtr lpsaActions;
        }

        public static ServiceInfo GetServiceInfo(string machine, string serviceName)
        {
            return WithService(machine, serviceName, SERVICE_QUERY_CONFIG, (hService) =>
            {
                int needed;
                // This first call passes no buffer and only learns the size needed, so its failure
                // is expected and ignored.
                QueryServiceConfig(hService, IntPtr.Zero, 0, out needed);
                IntPtr buffer = Marshal.AllocHGlobal(needed);
                try
                {
                    if (!QueryServiceConfig(hService, buffer, needed, out needed))
                        throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Cannot read configuration of Windows service '{0}' at {1}", serviceName, machine));

                    QUERY_SERVICE_CONFIG config = Marshal.PtrToStructure<QUERY_SERVICE_CONFIG>(buffer);
                    string path = config.lpBinaryPathName.Trim();
                    // A quoted path is cut at its closing quote, which drops any arguments: "C:\A
                    // B\x.exe" -r gives C:\A B\x.exe. An unquoted value is returned whole after
                    // trimming.
                    path = path.StartsWith("\"") ? path.Substring(1, path.IndexOf('"', 1) - 1) : path;
                    return new ServiceInfo { startName = config.lpServiceStartName, binaryPathName = path };
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            });
        }

        public static void SetServiceStartName(string machine, string serviceName, string account, string password)
        {
            WithService(machine, serviceName, SERVICE_CHANGE_CONFIG, (hService) =>
            {
                // Only the logon account and password change. A null password is sent as empty,
                // because a null string would leave the old password in place.
                if (!ChangeServiceConfig(hService, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, null, null, IntPtr.Zero, null, account, password ?? string.Empty, null))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Cannot set logon account of Windows service '{0}' at {1}", serviceName, machine));
                return true;
            });
        }

        public static void SetServicePath(string machine, string serviceName, string exePath)
        {
            WithService(machine, serviceName, SERVICE_CHANGE_CONFIG, (hService) =>
            {
                // The path is quoted so that a folder name with spaces is not split into program
                // and arguments.
                if (!ChangeServiceConfig(hService, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, "\"" + exePath + "\"", null, IntPtr.Zero, null, null, null, null))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Cannot set program path of Windows service '{0}' at {1}", serviceName, machine));
                return true;
            });
        }

        /// <summary>
        /// With bWait, returns once the service has stopped (at most 60 seconds).
        /// </summary>
        public static void StopService(string machine, string serviceName, bool bWait)
        {
            using (ServiceController sc = new ServiceController(serviceName, machine))
            {
                if (sc.Status == ServiceControllerStatus.Stopped)
                    return;

                sc.Stop();
                // Stop is sent only to a service that has not stopped yet. With bWait,
                // WaitForStatus throws a System.ServiceProcess.TimeoutException after 60 seconds.
                if (bWait)
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));
            }
        }

        /// <summary>
        /// With bWait, returns once the service is running, or throws after timeoutSeconds.
        /// </summary>
        public static void StartService(string machine, string serviceName, bool bWait, int timeoutSeconds)
        {
            using (ServiceController sc = new ServiceController(serviceName, machine))
            {
                // Start is skipped for a running service, so a second call only waits.
                // WaitForStatus throws a TimeoutException when the service is not running within
                // timeoutSeconds.
                if (sc.Status != ServiceControllerStatus.Running)
                    sc.Start();

                if (bWait)
                    sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timeoutSeconds));
            }
        }

        /// <summary>
        /// Throws when the Service Control Manager of machine cannot be opened with full access
        /// (bFullAccess) or with read access.
        /// </summary>
        public static void TestSCMAccess(string machine, bool bFullAccess)
        {
            if (!OperatingSystem.IsWindows())
                throw new PlatformNotSupportedException("Windows Service Control Manager is not available on this machine");

            // Full access asks for every right on the manager; otherwise connecting and listing
            // services is enough to pass. The handle is opened only to test access and is closed
            // at once.
            IntPtr hSCManager = OpenSCManager(machine, null, bFullAccess ? SC_MANAGER_ALL_ACCESS : SC_MANAGER_CONNECT | SC_MANAGER_ENUMERATE_SERVICE);
            if (hSCManager == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Cannot open Service Control Manager at {0}", machine));
            CloseServiceHandle(hSCManager);
        }

        /// <summary>
        /// Overloads with the usual defaults: stop and wait up to 60 seconds, or start and wait up
        /// to 30.
        /// </summary>
        public static void StopService(string machine, string serviceName)
        {
            StopService(machine, serviceName, true);
        }

        public static void StartService(string machine, string serviceName)
        {
            StartService(machine, serviceName, true, 30);
        }

        /// <summary>
        /// False when the machine has no such service, also when it has no Service Control Manager
        /// at all.
        /// </summary>
        public static bool ServiceIsInstalled(string machine, string serviceName)
        {
            try
            {
                // Service names are compared without regard to case. Only a missing Service
                // Control Manager is turned into false; any other error from GetServices still
                // throws.
                return ServiceController.GetServices(machine).Any(m => string.Compare(m.ServiceName, serviceName, true) == 0);
            }
            catch (PlatformNotSupportedException)
            {
                return false;
            }
        }

        /// <summary>
        /// Stops the service and deletes it; nothing when it is not installed.
        /// </summary>
        public static void Uninstall(string machine, string serviceName)
        {
            if (!ServiceIsInstalled(machine, serviceName))
                return;

            // The service is stopped and waited for first, because DeleteService only marks it for
            // deletion; it is removed once it has stopped and its handles are closed.
            StopService(machine, serviceName, true);
            WithService(machine, serviceName, DELETE, (hService) =>
            {
                if (!DeleteService(hService))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Cannot delete Windows service '{0}' at {1}", serviceName, machine));
                return true;
            });
        }

        /// <summary>
        /// Creates an automatic service running as account (LocalSystem when null), restarted a
        /// minute after each of its first restartCount failures, then starts it. With
        /// confirmStart (or bWait) it returns once the service runs, or throws after
        /// timeoutSeconds.
        /// </summary>
        public static void InstallAndStart(string machine, string serviceName, string displayName, string fileName, string description, string account, string password,
            int restartCount, bool bDelayedAutoStart = false, bool bWait = true, int timeoutSeconds = 30, bool confirmStart = false)
        {
            if (!OperatingSystem.IsWindows())
                throw new PlatformNotSupportedException("Windows Service Control Manager is not available on this machine");

            // CreateService needs the create-service right on the manager handle, in addition to
            // connect.
            IntPtr hSCManager = OpenSCManager(machine, null, SC_MANAGER_CONNECT | SC_MANAGER_CREATE_SERVICE);
            if (hSCManager == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Cannot open Service Control Manager at {0}", machine));
            try
            {
                // A null account makes the service run as LocalSystem. The program path is quoted
                // so that a folder with spaces does not split it.
                IntPtr hService = CreateService(hSCManager, serviceName, displayName, SERVICE_ALL_ACCESS, SERVICE_WIN32_OWN_PROCESS, SERVICE_AUTO_START,
                    SERVICE_ERROR_NORMAL, "\"" + fileName + "\"", null, IntPtr.Zero, null, account, password);
                if (hService == IntPtr.Zero)
                    throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Cannot create Windows service '{0}' at {1}", serviceName, machine));
                try
                {
                    // SERVICE_DESCRIPTION holds a single pointer to the text, so a pointer-sized
                    // block holding the address of the copied string is passed.
                    IntPtr text = Marshal.StringToHGlobalUni(description);
                    IntPtr info = Marshal.AllocHGlobal(IntPtr.Size);
                    Marshal.WriteIntPtr(info, text);
                    ChangeServiceConfig2(hService, SERVICE_CONFIG_DESCRIPTION, info);
                    Marshal.FreeHGlobal(info);
                    Marshal.FreeHGlobal(text);

                    // Adds one restart action with a 60000 ms delay for each allowed failure:
                    // restartCount 2 gives {1, 60000, 1, 60000}. At least one int is allocated, so
                    // a count of 0 still gets a valid pointer.
                    int[] actions = Enumerable.Range(0, restartCount).SelectMany(m => new[] { SC_ACTION_RESTART, 60000 }).ToArray();
                    IntPtr actionsPtr = Marshal.AllocHGlobal(Math.Max(1, actions.Length) * sizeof(int));
                    Marshal.Copy(actions, 0, actionsPtr, actions.Length);
                    // dwResetPeriod is in seconds: after 86400 seconds (one day) without a
                    // failure, the failure count starts again at zero.
                    SERVICE_FAILURE_ACTIONS failure = new SERVICE_FAILURE_ACTIONS { dwResetPeriod = 86400, cActions = restartCount, lpsaActions = actionsPtr };
                    info = Marshal.AllocHGlobal(Marshal.SizeOf(failure));
                    // fDeleteOld is false because the block is newly allocated and holds no
                    // earlier structure.
                    Marshal.StructureToPtr(failure, info, false);
                    ChangeServiceConfig2(hService, SERVICE_CONFIG_FAILURE_ACTIONS, info);
                    Marshal.FreeHGlobal(info);
                    Marshal.FreeHGlobal(actionsPtr);

                    if (bDelayedAutoStart)
                    {
                        info = Marshal.AllocHGlobal(sizeof(int));
                        // SERVICE_DELAYED_AUTO_START_INFO is a single BOOL; 1 turns delayed
                        // automatic start on.
                        Marshal.WriteInt32(info, 1);
                        ChangeServiceConfig2(hService, SERVICE_CONFIG_DELAYED_AUTO_START_INFO, info);
                        Marshal.FreeHGlobal(info);
                    }
                }
                finally
                {
                    // Both native handles are closed before the start, which StartService performs
                    // through its own ServiceController.
                    CloseServiceHandle(hService);
                }
            }
            finally
            {
                CloseServiceHandle(hSCManager);
            }

            // confirmStart forces the wait even when bWait is false, so the call returns only once
            // the service runs, or it throws after timeoutSeconds.
            StartService(machine, serviceName, bWait || confirmStart, timeoutSeconds);
        }

        private static T WithService<T>(string machine, string serviceName, uint access, Func<IntPtr, T> action)
        {
            // Non-Windows hosts stop here, before any advapi32 call is made.
            if (!OperatingSystem.IsWindows())
                throw new PlatformNotSupportedException("Windows Service Control Manager is not available on this machine");

            // The connect right is enough to open a service; the access the caller needs is
            // requested on the service handle itself.
            IntPtr hSCManager = OpenSCManager(machine, null, SC_MANAGER_CONNECT);
            if (hSCManager == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Cannot open Service Control Manager at {0}", machine));

            try
            {
                IntPtr hService = OpenService(hSCManager, serviceName, access);
                if (hService == IntPtr.Zero)
                    throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Cannot open Windows service '{0}' at {1}", serviceName, machine));

                try
                {
                    // The callback's result is returned after both handles are closed in reverse
                    // order of opening, and they are closed even when the callback throws.
                    return action(hService);
                }
                finally
                {
                    CloseServiceHandle(hService);
                }
            }
            finally
            {
                CloseServiceHandle(hSCManager);
            }
        }
    }
}
