/*
 * Drives PowerShell from managed code. It builds a WinRM runspace on a remote machine, runs script
 * text in a runspace the caller has already opened, finds the newest installed copy of a module,
 * and connects PowerCLI to a vCenter or disconnects it. All script-running helpers go through
 * RunScript, which turns exceptions and error-stream records into false plus text. Values such as
 * module names and credentials are passed in as session variables rather than written into the
 * script text.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;

namespace PelvatraCommon
{
    public static class PSExtensions
    {
        /// <summary>
        /// Copies each character into a read-only SecureString. A null value gives an empty one, so
        /// a missing password still builds a PSCredential.
        /// </summary>
        public static SecureString ToSecureString(this string value)
        {
            SecureString ss = new SecureString();
            foreach (char c in value ?? string.Empty)
                ss.AppendChar(c);
            ss.MakeReadOnly();
            return ss;
        }

        /// <summary>
        /// A runspace, not yet opened, on machine through PowerShell remoting (WinRM); port 0 is
        /// WinRM's default. Without a logon the current identity is used.
        /// </summary>
        public static Runspace GetPSRemotingRunspace(string machine, string logon, string password, int port, bool bHttps, bool bSkipCertificateCheck)
        {
            PSCredential credential = string.IsNullOrEmpty(logon) ? null : new PSCredential(logon, password.ToSecureString());
            // A port of 0 or less falls back to WinRM's defaults: for example, bHttps true with
            // port 0 gives 5986, and false gives 5985.
            WSManConnectionInfo connectionInfo = new WSManConnectionInfo(bHttps, machine, port > 0 ? port : (bHttps ? 5986 : 5985), "/wsman", "http://schemas.microsoft.com/powershell/Microsoft.PowerShell", credential);
            connectionInfo.SkipCACheck = bSkipCertificateCheck;
            connectionInfo.SkipCNCheck = bSkipCertificateCheck;
            // The runspace comes back unopened; callers must Open it before RunScript can use it.
            return RunspaceFactory.CreateRunspace(connectionInfo);
        }

        /// <summary>
        /// Runs script in the open runspace. False, with the errors in errorMessage, when it
        /// throws or writes an error.
        /// </summary>
        public static bool RunScript(this Runspace runspace, string script, out Collection<PSObject> output, out string errorMessage)
        {
            // Both outputs are assigned before the try, so they have values on every return path,
            // including an exception from Invoke.
            output = new Collection<PSObject>();
            errorMessage = null;
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.Runspace = runspace;
                    output = ps.AddScript(script).Invoke();
                    // HadErrors is set by non-terminating errors even when Invoke returns
                    // normally; output then still holds whatever the script produced.
                    if (!ps.HadErrors)
                        return true;
                    errorMessage = string.Join(Environment.NewLine, ps.Streams.Error.Select(m => m.ToString()));
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.ExceptionSimpleToString();
            }
            return false;
        }

        /// <summary>
        /// Version and folder of the newest installed copy of a PowerShell module; false when
        /// none is installed.
        /// </summary>
        public static bool GetInstalledModuleInfo(this Runspace runspace, string module, out string version, out string installPath)
        {
            version = null;
            installPath = null;
            // Passing the name as a variable keeps quotes or spaces in it from changing the
            // command.
            runspace.SessionStateProxy.SetVariable("moduleName", module);
            Collection<PSObject> output;
            string errorMessage;
            // Sorting by Version descending and taking the first row picks the newest copy, for
            // example 12.7 over 12.3. No installed copy gives an empty output and false.
            if (!runspace.RunScript("Get-Module -ListAvailable -Name $moduleName | Sort-Object Version -Descending | Select-Object -First 1 Version, ModuleBase", out output, out errorMessage) || output.Count == 0)
                return false;
            // Either value can be null, and the method still returns true.
            version = output[0].Properties["Version"].Value?.ToString();
            installPath = output[0].Properties["ModuleBase"].Value?.ToString();
            return true;
        }

        /// <summary>
        /// Connects the runspace to a vCenter through PowerCLI; throws when it cannot.
        /// </summary>
        public static void ConnectVIServer(this Runspace runspace, string vCenter, string logon, string password, int? port, bool bNoHttps)
        {
            runspace.SessionStateProxy.SetVariable("viServer", vCenter);
            runspace.SessionStateProxy.SetVariable("viCredential", new PSCredential(logon ?? string.Empty, password.ToSecureString()));
            // For a null port, port > 0 is false, so no -Port switch is added. -ErrorAction Stop
            // makes a failed connection throw, and RunScript reports that as false.
            string script = "Connect-VIServer -Server $viServer -Credential $viCredential -ErrorAction Stop" +
                            (port > 0 ? " -Port " + port.Value : string.Empty) +
                            (bNoHttps ? " -Protocol http" : string.Empty);
            Collection<PSObject> output;
            string errorMessage;
            if (!runspace.RunScript(script, out output, out errorMessage))
                throw new MyUserException("Failed to connect to vCenter '{0}'. {1}", vCenter, errorMessage);
        }

        public static void DisconnectVIServer(this Runspace runspace)
        {
            Collection<PSObject> output;
            string errorMessage;
            // The result is ignored. -Server * closes every PowerCLI connection in this runspace,
            // and -Confirm:$false stops it from prompting.
            runspace.RunScript("Disconnect-VIServer -Server * -Force -Confirm:$false", out output, out errorMessage);
        }
    }
}
