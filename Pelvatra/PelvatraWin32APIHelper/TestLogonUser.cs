/*
 * Checks an account name and password against Windows with a network logon through advapi32. Only
 * on success does it wrap the returned token in a WindowsIdentity to collect the account's SID,
 * followed by its group SIDs, and then it closes the token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace PelvatraWin32APIHelper
{
    public static class TestLogonUser
    {
        private const int LOGON32_LOGON_NETWORK = 3;
        private const int LOGON32_PROVIDER_DEFAULT = 0;
        private const uint ERROR_NOT_SUPPORTED = 50;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// True when Windows accepts the account (DOMAIN\user, user@domain or user) and password;
        /// sids are then the account's and its groups' SIDs. Otherwise reason is the Windows error
        /// code (ERROR_NOT_SUPPORTED where there is no Windows logon).
        /// </summary>
        public static bool TestPassword(string account, string password, out List<string> sids, out uint reason)
        {
            sids = new List<string>();
            reason = 0;

            string user = account;
            string domain = null;
            // Only the first backslash splits the name: "DOM\svc" gives domain "DOM" and user
            // "svc". A user@domain or plain name passes through whole with a null domain.
            int i = account.IndexOf('\\');
            if (i >= 0)
            {
                domain = account.Substring(0, i);
                user = account.Substring(i + 1);
            }

            IntPtr token;
            try
            {
                // The out token is only meaningful when this returns true, so both failure paths
                // return before it is used.
                if (!LogonUser(user, domain, password, LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, out token))
                {
                    // Read this straight after the call; SetLastError = true on the import is what
                    // keeps the code available.
                    reason = (uint)Marshal.GetLastWin32Error();
                    return false;
                }
            }
            catch (DllNotFoundException)
            {
                // Reached when advapi32.dll cannot be loaded, which yields ERROR_NOT_SUPPORTED
                // (50) instead of an exception.
                reason = ERROR_NOT_SUPPORTED;
                return false;
            }

            try
            {
                using (WindowsIdentity identity = new WindowsIdentity(token))
                {
                    sids.Add(identity.User.Value);
                    sids.AddRange(identity.Groups.Select(m => m.Value));
                }
            }
            finally
            {
                // Runs even when reading the SIDs throws, so the logon token is still released.
                CloseHandle(token);
            }

            return true;
        }
    }
}
