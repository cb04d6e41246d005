/*
 * Asks netapi32 for this machine's domain membership and returns the domain's NetBIOS name, or
 * null when the machine is not joined to a domain.
 */
using System;
using System.Runtime.InteropServices;

namespace PelvatraWin32APIHelper
{
    public static class NetUtil
    {
        private const int NetSetupDomainName = 3;

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetGetJoinInformation(string server, out IntPtr nameBuffer, out int joinStatus);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        /// <summary>
        /// NetBIOS name of the domain this machine is joined to; null for a workgroup machine.
        /// </summary>
        public static string GetMachineNetBiosDomain()
        {
            IntPtr buffer;
            int joinStatus;
            int result = NetGetJoinInformation(null, out buffer, out joinStatus);
            // A failing call throws Win32Exception, so a null result only ever means the machine
            // is not joined to a domain.
            if (result != 0)
                throw new System.ComponentModel.Win32Exception(result);

            try
            {
                return joinStatus == NetSetupDomainName ? Marshal.PtrToStringUni(buffer) : null;
            }
            finally
            {
                // The name buffer is allocated by netapi32 and is released here in every join
                // state, including when no domain name is returned.
                NetApiBufferFree(buffer);
            }
        }
    }
}
