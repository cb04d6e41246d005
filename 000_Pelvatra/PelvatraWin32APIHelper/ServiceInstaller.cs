using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace PelvatraWin32APIHelper
{
    public class ServiceInfo
    {
        public string startName;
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
        private const uint SERVICE_NO_CHANGE = 0xFFFFFFFF;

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

        public static ServiceInfo GetServiceInfo(string machine, string serviceName)
        {
            return WithService(machine, serviceName, SERVICE_QUERY_CONFIG, (hService) =>
            {
                int needed;
                QueryServiceConfig(hService, IntPtr.Zero, 0, out needed);
                IntPtr buffer = Marshal.AllocHGlobal(needed);
                try
                {
                    if (!QueryServiceConfig(hService, buffer, needed, out needed))
                        throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Cannot read configuration of Windows service '{0}' at {1}", serviceName, machine));

                    QUERY_SERVICE_CONFIG config = Marshal.PtrToStructure<QUERY_SERVICE_CONFIG>(buffer);
                    return new ServiceInfo { startName = config.lpServiceStartName };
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
                if (!ChangeServiceConfig(hService, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, null, null, IntPtr.Zero, null, account, password ?? string.Empty, null))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Cannot set logon account of Windows service '{0}' at {1}", serviceName, machine));
                return true;
            });
        }

        public static void SetServicePath(string machine, string serviceName, string exePath)
        {
            WithService(machine, serviceName, SERVICE_CHANGE_CONFIG, (hService) =>
            {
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

            IntPtr hSCManager = OpenSCManager(machine, null, bFullAccess ? SC_MANAGER_ALL_ACCESS : SC_MANAGER_CONNECT | SC_MANAGER_ENUMERATE_SERVICE);
            if (hSCManager == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Cannot open Service Control Manager at {0}", machine));
            CloseServiceHandle(hSCManager);
        }

        private static T WithService<T>(string machine, string serviceName, uint access, Func<IntPtr, T> action)
        {
            if (!OperatingSystem.IsWindows())
                throw new PlatformNotSupportedException("Windows Service Control Manager is not available on this machine");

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
