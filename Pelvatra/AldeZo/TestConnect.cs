/*
 * Runs a sequence of remote-access probes against one or more machines and builds a readable,
 * timestamped report of each result. DoProcessOneTestConnectReq loops over the requested machines,
 * passes each to a helper and joins the per-machine reports with a separator line. Each public
 * Test method follows the same pattern. It increments the shared test counter, sends a progress
 * line through the callback, and throws a MyUserException if the callback returns true. It then
 * tries one kind of access and appends [VALID], SKIPPED, TIME OUT or exception text to the shared
 * reason string. The string and counter are passed by reference, so successive tests on one
 * machine build up a single report.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Security;
using PelvatraAtlasWebApiData;
using PelvatraCommon;
using PelvatraAtlasCommon;
using PelvatraPrerequisiteTest;


using System.Management;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Net.NetworkInformation;

namespace AldeZo
{
    public static partial class TestConnect
    {
        #region DLL Imports
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the failure code after OpenEventLog
        /// returns a zero handle, and CharSet.Unicode binds the wide-character entry point.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern IntPtr OpenEventLog(string UNCServerName, string sourceName);
        /// <summary>
        /// Releases a handle from OpenEventLog; it is called only after a non-zero handle was
        /// returned.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool CloseEventLog(IntPtr hEventLog);
        #endregion

        /// <summary>
        /// Worker entry point that takes its request as an object and casts it with 'as' to
        /// TestConnectReqData. Each machine gets an in-progress status line, then a report from
        /// DoProcessOneTestConnectReqHelper. After all machines are done, the joined report is sent
        /// once with REQ_WO_DONE and a final flag of true.
        /// </summary>
        public static void DoProcessOneTestConnectReq(object obj)
        {
            string statusString;
            TestConnectReqData myReqData = obj as TestConnectReqData;
            string finalStatusString = string.Empty;

            // Prevents a separator before the first machine; every later machine gets blank lines
            // and a rule line before its report.
            bool bFirst = true;
            foreach (string strMachine in myReqData.Machines)
            {
                if (bFirst)
                    bFirst = false;
                else
                    finalStatusString += Environment.NewLine + Environment.NewLine + "____________________________________________________________________________________" + Environment.NewLine + Environment.NewLine;
                myReqData.UpdateStatus(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, string.Format(@"Start connectivity testing ({0})", strMachine) + Environment.NewLine, false);
                // The second argument is true only while nothing has been gathered yet. For
                // machines A and B, A is tested with true. By the time B is tested, the separator
                // is already in finalStatusString, so B is tested with false.
                DoProcessOneTestConnectReqHelper(strMachine, string.IsNullOrEmpty(finalStatusString), myReqData.UpdateStatus, out statusString);
                // On the first machine the report replaces the empty string; on later machines it
                // is added after the separator plus one more newline.
                if (string.IsNullOrEmpty(finalStatusString))
                    finalStatusString = statusString;
                else
                {
                    finalStatusString += Environment.NewLine;
                    finalStatusString += statusString;
                }
            }
            // The combined report of every machine goes out in this single final update.
            myReqData.UpdateStatus(WEBAPI_WO_Status.REQ_WO_DONE, finalStatusString, true);
        }

        /// <summary>
        /// Test ping of a machine multiple times
        /// </summary>
        /// <param name="machine">Address of machine on which to test access</param>
        /// <param name="timeout">time in seconds to allow for ping</param>
        /// <param name="retry">number of time to retry in addition</param>
        static bool PingHost(string machine, int timeout, int retry)
        {
            // Ping failures and exceptions both end in false, so callers cannot tell an
            // unreachable host from a bad address.
            try
            {
                Ping pingSender = new Ping();
                PingOptions options = new PingOptions();
                options.DontFragment = true;
                // Fixed ASCII payload sent with every echo request; DontFragment keeps it in one
                // packet.
                string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                byte[] buffer = Encoding.ASCII.GetBytes(data);
                // Ping.Send takes milliseconds, so seconds are multiplied by 1000. A timeout of
                // zero or less falls back to 3 seconds, giving 3000 ms.
                int iTimeout = timeout > 0 ? timeout : 3;
                // The loop runs retry + 1 times. With retry = 2 and the default timeout, that is
                // up to three sends and about 9 seconds before giving up. The first success
                // returns at once.
                for (int i = 0; i <= retry; i++)
                {
                    PingReply reply = pingSender.Send(machine, iTimeout*1000, buffer, options);
                    if (reply.Status == IPStatus.Success)
                        return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Reports the result of PingHost. A node with the ping-blocked flag counts as passed
        /// without sending anything. This check returns before the try block, so that entry gets no
        /// trailing blank lines.
        /// </summary>
        public static bool TestPing(string machine, bool bPingBlocked, int timeout, int retry, ref int iTestCount, ref string reason,  UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string sTemp = @"{0} - Test {1}: PING" + "\r\n";
            string updateString = string.Format(sTemp, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            // The callback's return value is the cancel signal. The throw sits outside the try
            // below, so cancellation reaches the caller instead of being logged as a test
            // exception.
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            // Progress lines are also kept in reason, so the final report repeats each test
            // header.
            reason += updateString;

            if(bPingBlocked)
            {
                reason += string.Format(@"{0} - *** SKIPPED *** Node has Ping Blocked flag set" + "\r\n", DateTime.UtcNow.ToString ("HH:mm:ss"));
                return true;
            }

            try
            {
                // Because PingHost catches its own exceptions, a failed ping is normally reported
                // here as TIME OUT rather than through the exception branch.
                bool bPass = PingHost(machine, timeout, retry);
                if (bPass)
                    reason += string.Format(@"{0} - [VALID]" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                else
                    reason += string.Format(@"{0} - *** TIME OUT ***" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));

                return bPass;
            }
            catch (Exception e)
            {
                reason += string.Format(@"{0} - *** Exception *** {1}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
            }
            finally { reason += Environment.NewLine + Environment.NewLine + Environment.NewLine; }
            return false;
        }

        /// <summary>
        /// Passes when the named hive can be opened on the target machine. The key is disposed at
        /// once, and no values are read.
        /// </summary>
        public static bool TestRegistry(string machine, string regHive, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string sTemp = @"{0} - Test {1}: Access to registry '{2}'" + "\r\n";
            string updateString = string.Format(sTemp, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, regHive);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += updateString;

            try
            {
                // For the local machine an empty machine name is passed to OpenRemoteBaseKey,
                // which opens the local hive directly.
                bool bLocal = Utilities.IsLocalMachine(machine);

                RegistryHive rv;
                // The hive name is matched without regard to case, so "hkey_users" is accepted.
                // Any other name writes an Unknown registry hive line and fails. That return is
                // inside the try, so the finally still adds the blank lines.
                switch (regHive.ToUpper())
                {
                    case "HKEY_LOCAL_MACHINE":
                        rv = RegistryHive.LocalMachine;
                        break;
                    case "HKEY_CURRENT_USER":
                        rv = RegistryHive.CurrentUser;
                        break;
                    case "HKEY_CLASSES_ROOT":
                        rv = RegistryHive.ClassesRoot;
                        break;
                    case "HKEY_USERS":
                        rv = RegistryHive.Users;
                        break;
                    case "HKEY_PERFORMANCE_DATA":
                        rv = RegistryHive.PerformanceData;
                        break;
                    case "HKEY_CURRENT_CONFIG":
                        rv = RegistryHive.CurrentConfig;
                        break;
                    default:
                        reason += string.Format(@"{0} - *** Unknown registry hive {1} ***" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), regHive);
                        return false;
                };
                using (RegistryKey Hive = RegistryKey.OpenRemoteBaseKey(rv, bLocal ? string.Empty : machine))
                {
                    reason += string.Format(@"{0} - [VALID]" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                    return true;
                }
            }
            catch (Exception e)
            {
                reason += string.Format(@"{0} - *** Exception *** {1}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
            }
            finally{ reason += Environment.NewLine + Environment.NewLine + Environment.NewLine; }
            return false;
        }

        /// <summary>
        /// Probes read access to the Security log through the advapi32 OpenEventLog call instead of
        /// the managed event log classes.
        /// </summary>
        public static bool TestLegacySecurityLog(string machine, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string sTemp = @"{0} - Test {1}: Access to Security log (Legacy API)" + "\r\n";
            string updateString = string.Format(sTemp, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += updateString;

            try
            {
                // A null machine name in OpenEventLog means the local computer; otherwise the name
                // is used as the server to open the log on.
                IntPtr hEventLog = OpenEventLog(machine, "Security");
                if (hEventLog == IntPtr.Zero)
                {
                    // The Win32 error code goes into the exception text, which the catch below
                    // writes to the report.
                    int error = Marshal.GetLastWin32Error();
                    throw new MyUserException("Win32 Error Code: {0}", error);
                }
                CloseEventLog(hEventLog);
                reason += string.Format(@"{0} - [VALID]" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return true;
            }
            catch (Exception e)
            {
                reason += string.Format(@"{0} - *** Exception *** {1}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
            }
            finally{ reason += Environment.NewLine + Environment.NewLine + Environment.NewLine; }
            return false;
        }

        /// <summary>
        /// Probes one event log by name. With bUseVista set it uses
        /// System.Diagnostics.Eventing.Reader and can pass explicit credentials. Without it, it
        /// uses the System.Diagnostics.EventLog API under the current identity only, and logon and
        /// password are not used.
        /// </summary>
        public static bool TestEventLog(string machine, string logon, string password, string logType, bool bUseVista, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string sTemp = @"{0} - Test {1}: Access to event log '{2}' {3}" + "\r\n";
            // The suffix is "(Legacy API)" for the EventLog path and empty for the Eventing.Reader
            // path.
            string updateString = string.Format(sTemp, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, logType, bUseVista ? "" : "(Legacy API)");
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += updateString;

            try
            {
                if (bUseVista)
                {
                    int SECONDS_TO_TIME_OUT = 30;
                    // XPath filter for events created in the last 30 seconds. timediff works in
                    // milliseconds, so the 30 seconds become 30000.
                    string pathQuery = string.Format(@"*[System[TimeCreated[timediff(@SystemTime) <= {0}]]]", SECONDS_TO_TIME_OUT * 1000);
                    System.Diagnostics.Eventing.Reader.EventLogQuery querylog = new System.Diagnostics.Eventing.Reader.EventLogQuery(logType, System.Diagnostics.Eventing.Reader.PathType.LogName, pathQuery);
                    // Remote detection here compares against Environment.MachineName without
                    // regard to case, not Utilities.IsLocalMachine. When the names match, no
                    // session is set and the query runs locally.
                    if (string.Compare(machine, Environment.MachineName, true) != 0)
                    {
                        string myDomain = string.Empty;
                        // logon and myDomain are passed by reference, and the values left in them
                        // afterwards are the ones used for the session.
                        Utilities.ParseUserDomain(ref logon, ref myDomain);
                        // Explicit credentials are used only when both user and password are
                        // non-empty; otherwise the session connects to the machine as the current
                        // identity.
                        if (!string.IsNullOrEmpty(logon) && !string.IsNullOrEmpty(password))
                            using (SecureString ss = new SecureString())
                            {
                                // EventLogSession takes its password as a SecureString, so the
                                // plain password is copied in one character at a time.
                                foreach (char c in password)
                                    ss.AppendChar(c);
                                querylog.Session = new System.Diagnostics.Eventing.Reader.EventLogSession(machine, myDomain, logon, ss, System.Diagnostics.Eventing.Reader.SessionAuthentication.Default);
                            }
                        else
                            querylog.Session = new System.Diagnostics.Eventing.Reader.EventLogSession(machine);
                    }

                    using (System.Diagnostics.Eventing.Reader.EventLogReader reader = new System.Diagnostics.Eventing.Reader.EventLogReader(querylog))
                    {
                        // The test passes once the reader has been created and ReadEvent returns
                        // without an exception. A null record because no event fell in the
                        // 30-second window still counts as valid.
                        System.Diagnostics.Eventing.Reader.EventRecord eventInstance = reader.ReadEvent();
                        reason += string.Format(@"{0} - [VALID]" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                        return true;
                    }
                }
                else
                {
                    int count;
                    System.Diagnostics.EventLog eventLog1 = new System.Diagnostics.EventLog(logType, machine);

                    // The last entry is read by index count - 1. On an empty log that index is -1,
                    // the indexer throws, and the catch below reports it as an exception.
                    count = eventLog1.Entries.Count;
                    System.Diagnostics.EventLogEntry entry = eventLog1.Entries[count - 1];
                    reason += string.Format(@"{0} - [VALID]" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                    return true;
                }
            }
            catch (Exception e)
            {
                reason += string.Format(@"{0} - *** Exception *** {1}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
            }
            finally{ reason += Environment.NewLine + Environment.NewLine + Environment.NewLine; }
            return false;
        }

        /// <summary>
        /// Passes when the total processor time counter on the target can be read twice, and
        /// reports the second reading to two decimal places.
        /// </summary>
        public static bool TestPerfCounter(string machine, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string sTemp = @"{0} - Test {1}: Access to Performance counters" + "\r\n";
            string updateString = string.Format(sTemp, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += updateString;

            try
            {
                System.Diagnostics.PerformanceCounter perfCounter = new System.Diagnostics.PerformanceCounter("Processor", "% Processor Time", "_Total", machine);
                // NextValue on a rate counter needs two samples, and the first call returns 0. A
                // one-second pause before the second call gives a real value, so this test always
                // takes about a second.
                float fVal = perfCounter.NextValue();
                System.Threading.Thread.Sleep(1000);
                fVal = perfCounter.NextValue();
                reason += string.Format(@"{0} - [VALID] \\{1}\Processor(_Total)\% Processor Time = {2:n2}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), machine, fVal);
                return true;
            }
            catch (Exception e)
            {
                reason += string.Format(@"{0} - *** Exception *** {1}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
            }
            finally{ reason += Environment.NewLine + Environment.NewLine + Environment.NewLine; }
            return false;
        }

        /// <summary>
        /// Tries full Service Control Manager access first and falls back to read-only access.
        /// Either one succeeding counts as a pass, and the report says which level was granted.
        /// </summary>
        public static bool TestSCM(string machine, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string sTemp = @"{0} - Test {1}: Access to Service Control Manager" + "\r\n";
            string updateString = string.Format(sTemp, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += updateString;

            try
            {
                try
                {
                    // An exception from the full-access attempt is discarded without a report
                    // line. Only the read-only attempt's exception is written to the report.
                    PelvatraWin32APIHelper.ServiceInstaller.TestSCMAccess(machine, true);
                    // Lines here end with a tab after the newline, unlike the other tests, so the
                    // blank lines from the finally follow an indent.
                    reason += string.Format(@"{0} - [VALID] Full Access " + "\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"));
                    return true;
                }
                catch (Exception) { }

                try
                {
                    PelvatraWin32APIHelper.ServiceInstaller.TestSCMAccess(machine,false);
                    reason += string.Format(@"{0} - [VALID] Read Access Only " + "\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"));
                    return true;
                }
                catch (Exception e)
                {
                    reason += string.Format(@"{0} - *** Exception *** {1}" + "\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                }
            }
            finally{ reason += Environment.NewLine + Environment.NewLine + Environment.NewLine; }
            return false;
        }

        /// <summary>
        /// Passes when the C$ administrative share on the target can be listed; the directory names
        /// returned are discarded.
        /// </summary>
        public static bool TestAdminShare(string machine, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string sTemp = @"{0} - Test {1}: Access to Admin Share" + "\r\n";
            string updateString = string.Format(sTemp, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += updateString;

            try
            {
                // UNC path \\machine\C$. Access is checked under the calling process identity,
                // with no explicit credentials.
                Directory.GetDirectories(string.Format(@"\\{0}\C$", machine));
                reason += string.Format(@"{0} - [VALID]" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return true;
            }
            catch (Exception e)
            {
                reason += string.Format(@"{0} - *** Exception *** {1}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
            }
            finally{ reason += Environment.NewLine + Environment.NewLine + Environment.NewLine; }
            return false;
        }

        /// <summary>
        /// Connects to root\cimv2 on the target, then fills the ref outputs OS, b64Bit, TZ and bDST
        /// through GetWindowsOSByWMIHelper. When bTestHardened is set, it also fills the update
        /// check through TestOSHardened. A failed connect returns false with its own message; the
        /// finally still adds the blank lines.
        /// </summary>
        public static bool TestWMI(string machine, string logon, string password, bool bTestHardened, ref int iTestCount, ref string reason, ref string OS, ref bool? b64Bit, ref string TZ, ref bool? bDST, ref bool? bKB5003635OrLaterInstalled, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string sTemp = @"{0} - Test {1}: Access of WMI Name Space '\root\cimv2'" + "\r\n";
            string updateString = string.Format(sTemp, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += updateString;

            try
            {
                bool bLocal = Utilities.IsLocalMachine(machine);
                ConnectionOptions options = new ConnectionOptions();
                // Without a logon, or for the local machine, the current identity is impersonated;
                // a username is set only when a logon is given for a remote machine.
                if (string.IsNullOrEmpty(logon) || bLocal)
                    options.Impersonation = ImpersonationLevel.Impersonate;
                else
                {
                    options.Username = logon;
                    options.Password = password;
                }
                string myNameSpace;
                // The local namespace has no server prefix; for a remote machine "srv" it becomes
                // \\srv\root\cimv2.
                if (bLocal)
                    myNameSpace = @"\root\cimv2";
                else
                    myNameSpace = string.Format(@"\\{0}\root\cimv2", machine);

                ManagementScope scope = new ManagementScope(myNameSpace, options);
                try
                {
                    scope.Connect();
                }
                catch (Exception e)
                {
                    reason += string.Format(@"{0} - *** Failed to connect to WMI namespace {1} *** {2}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), myNameSpace, e.ExceptionSimpleToString());
                    return false;
                }
                string osversion = string.Empty;
                scope.GetWindowsOSByWMIHelper(ref OS, ref osversion, ref b64Bit, ref TZ, ref bDST);

                string sKB = string.Empty;
                // When bTestHardened is false, bKB5003635OrLaterInstalled keeps whatever value the
                // caller passed in, and that value still selects the report line below.
                if (bTestHardened)
                    scope.TestOSHardened(ref bKB5003635OrLaterInstalled, ref sKB);

                string fullOS;
                // The version is put in brackets only when known: OS "X" with version "Y" gives "X
                // (Y)", and an empty version gives just "X".
                if (string.IsNullOrEmpty(osversion))
                    fullOS = OS;
                else
                    fullOS = string.Format("{0} ({1})", OS, osversion);

                // Three-way report: null gives the OS only, true adds the installed update name
                // from sKB, and false states that the update is not installed.
                if (!bKB5003635OrLaterInstalled.HasValue)
                    reason += string.Format(@"{0} - [VALID] OS Version: {1}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), fullOS);
                else if (bKB5003635OrLaterInstalled == true)
                    reason += string.Format(@"{0} - [VALID] OS Version: {1}, Installed Security Update: {2}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), fullOS, sKB);
                else
                    reason += string.Format(@"{0} - [VALID] OS Version: {1}, Security Update KB5003635 or later is NOT installed" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), fullOS);

                // Time zone text is added only when the helper set bDST; "(DST)" is added when it
                // is true.
                if (bDST != null)
                    reason += ", " + TZ + " " + (bDST == true ? "(DST)" : "");
                return true;
            }
            catch (Exception e)
            {
                reason += string.Format(@"{0} - *** Exception *** {1}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
            }
            finally { reason += Environment.NewLine + Environment.NewLine + Environment.NewLine; }
            return false;
        }

        /// <summary>
        /// Checks PowerShell remoting to the target through a runspace from
        /// PSExtensions.GetPSRemotingRunspace with the given port and HTTP or HTTPS choice. It
        /// reads the same OS, time zone and update details as TestWMI. bHyperV only changes the
        /// header text.
        /// </summary>
        public static bool TestPSRemoting(string machine, string logon, string password, bool bHttps, int port, bool bTestHardened, ref int iTestCount, ref string reason, ref string OS, ref bool? b64Bit, ref string TZ, ref bool? bDST, ref bool? bKB5003635OrLaterInstalled, UpdateTestConnectStatus fnUpdateTestConnectStatus, bool bHyperV)
        {
            string sTemp = @"{0} - Test {1}: Access of {2}PowerShell Remoting" + "\r\n";
            string updateString = string.Format(sTemp, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, bHyperV ? "Hyper-V Host " : "");
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += updateString;
            try
            {
                // Remoting is not tried for the local machine, and the test counts as passed.
                if (Utilities.IsLocalMachine(machine))
                {
                    reason += string.Format(@"{0} - [VALID] PS Remoting is not used for local machine"+ "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                    return true;
                }
                // With no explicit logon and a process account name ending in "$", the test is
                // skipped but still returns true, so it does not mark the machine as failing.
                if(string.IsNullOrEmpty (logon) && Environment.UserName.EndsWith ("$"))
                {
                    reason += string.Format(@"{0} - [SKIPPED] PS Remoting is not available for gMSA service account. Alternative Credential is required" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                    return true;
                }

                string osversion = string.Empty;
                // The using block disposes the runspace whether the checks below succeed, fail or
                // throw.
                using (System.Management.Automation.Runspaces.Runspace rmSession = PelvatraCommon.PSExtensions.GetPSRemotingRunspace(machine, logon, password, port, bHttps, false))
                {
                    try
                    {
                        // An open failure is reported as an Error line and returns false; later
                        // exceptions reach the outer catch instead.
                        rmSession.Open();
                    }
                    catch (System.Exception e)
                    {
                        reason += string.Format(@"{0} - *** Error *** {1}" + "\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                        return false;
                    }
                    // Fills OS, osversion, b64Bit, TZ and bDST through the open runspace.
                    rmSession.GetWindowsOSByPSHelper(ref OS, ref osversion, ref b64Bit, ref TZ, ref bDST);

                    string fullOS;
                    if (string.IsNullOrEmpty(osversion))
                        fullOS = OS;
                    else
                        fullOS = string.Format("{0} ({1})", OS, osversion);

                    string sKB = string.Empty;
                    if (bTestHardened)
                        rmSession.TestOSHardened(ref bKB5003635OrLaterInstalled, ref sKB);

                    if (!bKB5003635OrLaterInstalled.HasValue)
                        reason += string.Format(@"{0} - [VALID] OS Version: {1}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), fullOS);
                    else if (bKB5003635OrLaterInstalled == true)
                        reason += string.Format(@"{0} - [VALID] OS Version: {1}, Installed Security Update: {2}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), fullOS, sKB);
                    else
                        reason += string.Format(@"{0} - [VALID] OS Version: {1}, Security Update KB5003635 or later is NOT installed" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), fullOS);

                    // Unlike the WMI test, the time zone goes on its own labelled line that ends
                    // with a newline.
                    if (bDST != null)
                        reason += "Time Zone: " + TZ + " " + (bDST == true ? "(DST)" : "") + Environment.NewLine;
                }
                return true;
            }
            catch (Exception e)
            {
                reason += string.Format(@"{0} - *** Exception *** {1}" + "\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
            }
            finally { reason += Environment.NewLine + Environment.NewLine + Environment.NewLine; }
            return false;
        }
    }
}
