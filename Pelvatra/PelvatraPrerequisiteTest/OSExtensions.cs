/*
 * Reads a Windows machine's OS caption, version, 64-bit flag, time-zone caption and
 * daylight-saving flag, and tests for KB5003635 or a later update. Each check comes in a WMI
 * ManagementScope form and a PowerShell Runspace form that fill the same ref parameters. The OS
 * queries leave a ref value as the caller passed it when no instance comes back, the Runspace
 * forms throw MyUserException when RunScript fails, and both update tests judge each entry through
 * IsKB5003635OrLater.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using PelvatraCommon;

namespace PelvatraPrerequisiteTest
{
    /// <summary>
    /// What a monitored Windows machine runs: its OS, bitness and time zone, and whether the DCOM
    /// hardening update KB5003635 (June 2021) or a later one is installed. Asked through WMI or
    /// through a PowerShell remoting session.
    /// </summary>
    public static class OSExtensions
    {
        // Release date of KB5003635; every later cumulative update contains it.
        static readonly DateTime KB5003635Date = new DateTime(2021, 6, 8);

        public static void GetWindowsOSByWMIHelper(this ManagementScope scope, ref string OS, ref string osVersion, ref bool? b64Bit, ref string TZ, ref bool? bDST)
        {
            // Three separate WQL queries; each loop copies the last instance it sees, so with none
            // the values stay as passed in.
            foreach (ManagementObject m in new ManagementObjectSearcher(scope, new ObjectQuery("SELECT Caption, Version, OSArchitecture FROM Win32_OperatingSystem")).Get())
            {
                OS = m["Caption"]?.ToString();
                osVersion = m["Version"]?.ToString();
                // Null when the property is missing; otherwise true for an architecture text
                // containing 64, such as "64-bit", and false for "32-bit".
                b64Bit = m["OSArchitecture"]?.ToString().Contains("64");
            }
            foreach (ManagementObject m in new ManagementObjectSearcher(scope, new ObjectQuery("SELECT Caption FROM Win32_TimeZone")).Get())
                TZ = m["Caption"]?.ToString();
            // The as bool? cast gives null rather than throwing when DaylightInEffect is null or
            // not a boolean.
            foreach (ManagementObject m in new ManagementObjectSearcher(scope, new ObjectQuery("SELECT DaylightInEffect FROM Win32_ComputerSystem")).Get())
                bDST = m["DaylightInEffect"] as bool?;
        }

        public static void TestOSHardened(this ManagementScope scope, ref bool? bKB5003635OrLater, ref string sKB)
        {
            // Set to false before querying, so false means no listed update matched; sKB is then
            // left as passed in.
            bKB5003635OrLater = false;
            foreach (ManagementObject m in new ManagementObjectSearcher(scope, new ObjectQuery("SELECT HotFixID, InstalledOn FROM Win32_QuickFixEngineering")).Get())
            {
                // Returns at the first match, so sKB names that entry and not necessarily the
                // newest one.
                if (IsKB5003635OrLater(m["HotFixID"]?.ToString(), m["InstalledOn"]?.ToString()))
                {
                    bKB5003635OrLater = true;
                    sKB = m["HotFixID"].ToString();
                    return;
                }
            }
        }

        public static void GetWindowsOSByPSHelper(this Runspace runspace, ref string OS, ref string osVersion, ref bool? b64Bit, ref string TZ, ref bool? bDST)
        {
            Collection<PSObject> output;
            string errorMessage;
            // One script returns all five values in a single object; TZ comes from Get-TimeZone's
            // DisplayName rather than a Win32_TimeZone query.
            if (!runspace.RunScript("$os = Get-CimInstance Win32_OperatingSystem\r\n" +
                                    "[pscustomobject]@{ Caption = $os.Caption; Version = $os.Version; Arch = $os.OSArchitecture; TZ = (Get-TimeZone).DisplayName; DST = (Get-CimInstance Win32_ComputerSystem).DaylightInEffect }", out output, out errorMessage))
                throw new MyUserException(errorMessage);
            foreach (PSObject m in output)
            {
                OS = m.Properties["Caption"].Value?.ToString();
                osVersion = m.Properties["Version"].Value?.ToString();
                b64Bit = m.Properties["Arch"].Value?.ToString().Contains("64");
                TZ = m.Properties["TZ"].Value?.ToString();
                bDST = m.Properties["DST"].Value as bool?;
            }
        }

        public static void TestOSHardened(this Runspace runspace, ref bool? bKB5003635OrLater, ref string sKB)
        {
            Collection<PSObject> output;
            string errorMessage;
            // InstalledOn is sent as fixed yyyy-MM-dd text rather than in the remote culture's
            // date format, so DateTime.TryParse reads it consistently here.
            if (!runspace.RunScript("Get-HotFix | Select-Object HotFixID, @{ n = 'InstalledOn'; e = { $_.InstalledOn.ToString('yyyy-MM-dd') } }", out output, out errorMessage))
                throw new MyUserException(errorMessage);
            // Set only after the script succeeds, so a failed RunScript throws with
            // bKB5003635OrLater left untouched.
            bKB5003635OrLater = false;
            PSObject kb = output.FirstOrDefault(m => IsKB5003635OrLater(m.Properties["HotFixID"].Value?.ToString(), m.Properties["InstalledOn"].Value?.ToString()));
            if (kb != null)
            {
                bKB5003635OrLater = true;
                sKB = kb.Properties["HotFixID"].Value.ToString();
            }
        }

        /// <summary>
        /// True when the ID equals KB5003635 ignoring case, or when the install date parses and is
        /// on or after KB5003635Date; a missing or unparsable date can match only by ID.
        /// </summary>
        static bool IsKB5003635OrLater(string hotFixID, string installedOn)
        {
            DateTime date;
            return string.Compare(hotFixID, "KB5003635", true) == 0 || (DateTime.TryParse(installedOn, out date) && date >= KB5003635Date);
        }
    }
}
