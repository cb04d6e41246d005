/*
 * Runs PowerShell in a given runspace to reach a remote endpoint. ImportRemoteSession opens a
 * session and imports its commands, and RemoveRemoteSession later closes that session. The two
 * methods share the runspace variable $pelvatraRemoteSession, so removing a session only works in
 * a runspace where the import has run.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using PelvatraCommon;

namespace PelvatraAtlasPSHelper
{
    public static class PSExtensions
    {
        /// <summary>
        /// Opens a remote session of the shell at connectionUri and imports its commands into the
        /// runspace. authentication is an AuthenticationMechanism value.
        /// </summary>
        public static bool ImportRemoteSession(Runspace runspace, string logon, string password, string connectionUri, string shellUri, int authentication, bool bSSL, out string errMsg)
        {
            // The settings are set as runspace variables and the script refers to them by name, so
            // their values are never pasted into the script text.
            runspace.SessionStateProxy.SetVariable("remoteUri", connectionUri);
            runspace.SessionStateProxy.SetVariable("remoteShell", shellUri);
            runspace.SessionStateProxy.SetVariable("remoteAuth", (AuthenticationMechanism)authentication);
            // An empty logon gives a null credential, and the script then leaves out -Credential.
            runspace.SessionStateProxy.SetVariable("remoteCredential", string.IsNullOrEmpty(logon) ? null : new PSCredential(logon, password.ToSecureString()));
            // When bSSL is set, the script adds a session option that skips the CA and CN checks
            // of the certificate.
            string script = "$params = @{ ConnectionUri = $remoteUri; ConfigurationName = $remoteShell; Authentication = $remoteAuth; ErrorAction = 'Stop' }\r\n" +
                            "if ($remoteCredential) { $params.Credential = $remoteCredential }\r\n" +
                            (bSSL ? "$params.SessionOption = New-PSSessionOption -SkipCACheck -SkipCNCheck\r\n" : string.Empty) +
                            "$pelvatraRemoteSession = New-PSSession @params\r\n" +
                            "Import-PSSession $pelvatraRemoteSession -AllowClobber | Out-Null\r\n";
            Collection<PSObject> output;
            return runspace.RunScript(script, out output, out errMsg);
        }

        public static void RemoveRemoteSession(Runspace runspace)
        {
            Collection<PSObject> output;
            string errMsg;
            // The output and errMsg are thrown away, so a failed removal is not reported to the
            // caller.
            runspace.RunScript("Remove-PSSession $pelvatraRemoteSession", out output, out errMsg);
        }
    }
}
