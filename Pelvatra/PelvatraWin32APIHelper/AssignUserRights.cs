/*
 * Grants a Windows account the right to log on as a service through the Local Security Authority
 * policy of this machine. The account name is turned into a binary SID, the policy is opened, the
 * right is added and the policy handle is closed. Any failure along the way is logged and reported
 * as false rather than thrown.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using log4net;

namespace PelvatraWin32APIHelper
{
    public static class AssignUserRights
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// LsaAddAccountRights needs name lookup on the policy, and account creation for a SID that
        /// holds no rights yet.
        /// </summary>
        private const uint POLICY_CREATE_ACCOUNT = 0x0010;
        private const uint POLICY_LOOKUP_NAMES = 0x0800;

        /// <summary>
        /// Counted UTF-16 string in the form LSA expects; Length and MaximumLength are in bytes,
        /// not characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct LSA_UNICODE_STRING
        {
            public ushort Length;
            public ushort MaximumLength;
            public string Buffer;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LSA_OBJECT_ATTRIBUTES
        {
            public int Length;
            public IntPtr RootDirectory;
            public IntPtr ObjectName;
            public uint Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern uint LsaOpenPolicy(IntPtr systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, uint desiredAccess, out IntPtr policyHandle);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern uint LsaAddAccountRights(IntPtr policyHandle, byte[] accountSid, LSA_UNICODE_STRING[] userRights, uint countOfRights);

        [DllImport("advapi32.dll")]
        private static extern uint LsaClose(IntPtr policyHandle);

        [DllImport("advapi32.dll")]
        private static extern uint LsaNtStatusToWinError(uint status);

        /// <summary>
        /// Grants the account "Log on as a service" (SeServiceLogonRight) on this machine. False,
        /// with the reason logged, when it cannot be granted.
        /// </summary>
        public static bool GrantLogonAsServiceRights(string account)
        {
            try
            {
                // An unknown account makes Translate throw, which ends as a logged false.
                SecurityIdentifier sid = (SecurityIdentifier)new NTAccount(account).Translate(typeof(SecurityIdentifier));
                byte[] sidBytes = new byte[sid.BinaryLength];
                sid.GetBinaryForm(sidBytes, 0);

                // LsaOpenPolicy expects these attributes to be all zero; the null system name
                // opens the policy of this machine.
                LSA_OBJECT_ATTRIBUTES attributes = new LSA_OBJECT_ATTRIBUTES();
                IntPtr policy;
                uint status = LsaOpenPolicy(IntPtr.Zero, ref attributes, POLICY_CREATE_ACCOUNT | POLICY_LOOKUP_NAMES, out policy);
                if (status == 0)
                {
                    string right = "SeServiceLogonRight";
                    // Lengths in bytes, without and with the terminating null: the 19 characters
                    // of SeServiceLogonRight give 38 and 40.
                    LSA_UNICODE_STRING[] rights = { new LSA_UNICODE_STRING { Buffer = right, Length = (ushort)(right.Length * 2), MaximumLength = (ushort)((right.Length + 1) * 2) } };
                    status = LsaAddAccountRights(policy, sidBytes, rights, 1);
                    LsaClose(policy);
                }
                // status holds the NTSTATUS of whichever call failed, with 0 meaning success; it
                // is mapped to a Win32 error so the exception carries a readable message.
                if (status != 0)
                    throw new System.ComponentModel.Win32Exception((int)LsaNtStatusToWinError(status));

                log.InfoFormat("Granted Log on as a service to {0}", account);
                return true;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Could not grant Log on as a service to {0}: {1}", account, ex.Message);
                return false;
            }
        }
    }
}
