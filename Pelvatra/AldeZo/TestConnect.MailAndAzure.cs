/*
 * Runs connectivity probes against IMAP, FTP, SFTP, Azure AD and Exchange Online, and returns
 * whether each target accepted the connection. Every public probe appends a timestamped transcript
 * to the shared reason string. Each one first increments the caller's iTestCount and reports its
 * prologue through the optional status callback, throwing MyUserException when that callback
 * returns true. The mail and file-transfer probes configure an IPWorks component from free-text
 * option strings and treat a library exception as a failed test. The Azure probes open a
 * PowerShell runspace, confirm the module is installed, run scripts, and read the members of the
 * returned PSObjects, passing any caller value placed in a script through QuotePSString.
 */
using PelvatraCommon;
using nsoftware.IPWorks;
using nsoftware.IPWorksSSH;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Language;
using System.Management.Automation.Runspaces;

namespace AldeZo
{
    public static partial class TestConnect
    {
        /// <summary>
        /// Succeeds only if Connect completes; the connection is not used afterwards. The auth and
        /// sslmode strings are matched case-insensitively, and an unrecognized value leaves that
        /// property unset.
        /// </summary>
        public static bool TestIMAP(string machine, int? port, string logon, string password, string auth, string sslmode, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // Pre-increment numbers the tests from the caller's counter, so an incoming iTestCount
            // of 2 produces "Test 3" and leaves 3 behind for the next probe.
            string strPrologue = string.Format("{0} - Test {1}: Access of IMAP Mail\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            // Comparing with true lets a null callback or a null result continue. The throw sits
            // outside the try, so the catch below cannot absorb the cancellation and it reaches
            // the caller.
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, strPrologue, false) == true)
                throw new MyUserException("User Cancelled");

            // Appended before the try so the heading is in the transcript even if building the
            // component throws.
            reason += strPrologue;

            try
            {
                Imap imap = new Imap();
                imap.RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE";

                imap.MailServer = machine;
                // Only a positive port overrides the component's port; null, zero or a negative
                // value keep what the component already has.
                if (port != null && port > 0)
                    imap.MailPort = (int)port;
                // Credentials are applied only with a nonempty logon; the password is ignored when
                // logon is empty.
                if (!string.IsNullOrEmpty(logon))
                {
                    imap.User = logon;
                    imap.Password = password;
                }
                // Empty and "None" both leave AuthMechanism untouched, as does any value other
                // than the three names checked below.
                if (!string.IsNullOrEmpty(auth) && string.Compare(auth, "None", true) != 0)
                {
                    if (string.Compare(auth, "User Password", true) == 0)
                        imap.AuthMechanism = ImapAuthMechanisms.amUserPassword;
                    else if (string.Compare(auth, "NTLM", true) == 0)
                        imap.AuthMechanism = ImapAuthMechanisms.amNTLM;
                    else if (string.Compare(auth, "Kerberos", true) == 0)
                        imap.AuthMechanism = ImapAuthMechanisms.amKerberos;
                }
                if (!string.IsNullOrEmpty(sslmode))
                {
                    if (string.Compare(sslmode, "None", true) == 0)
                        imap.SSLStartMode = ImapSSLStartModes.sslNone;
                    else if (string.Compare(sslmode, "Automatic", true) == 0)
                        imap.SSLStartMode = ImapSSLStartModes.sslAutomatic;
                    else if (string.Compare(sslmode, "Implicit", true) == 0)
                        imap.SSLStartMode = ImapSSLStartModes.sslImplicit;
                    else if (string.Compare(sslmode, "Explicit", true) == 0)
                        imap.SSLStartMode = ImapSSLStartModes.sslExplicit;
                }

                // The inner catch reports protocol failures with the library's error code; any
                // other exception falls through to the outer catch and is labelled as an exception
                // instead.
                try
                {
                    imap.Connect();
                }
                catch (IPWorksException e)
                {
                    reason += string.Format("{0} - *** Error *** {1} (Code: {2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString(), e.Code);
                    // Returning from inside the try still runs the finally block, so this outcome
                    // also gets the trailing blank lines.
                    return false;
                }

                reason += string.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return true;
            }
            catch (Exception e)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
            }
            finally
            {
                // Runs on every exit from the try, including both returns, so each probe's block
                // in the transcript is separated from the next by three blank lines.
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }

            // Reached only after the outer catch has logged an unexpected exception.
            return false;
        }

        /// <summary>
        /// Follows the same pattern as TestIMAP, but calls Logon, so a server that accepts the
        /// connection yet rejects the credentials still fails the test.
        /// </summary>
        public static bool TestFTP(string machine, int? port, string logon, string password, string sslmode, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string strPrologue = string.Format("{0} - Test {1}: Access of FTP Server\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, strPrologue, false) == true)
                throw new MyUserException("User Cancelled");

            reason += strPrologue;

            try
            {
                Ftp ftp = new Ftp();
                ftp.RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE";

                ftp.RemoteHost = machine;
                // Same port rule as IMAP: null or nonpositive keeps the component's port.
                if (port != null && port > 0)
                    ftp.RemotePort = (int)port;
                if (!string.IsNullOrEmpty(logon))
                {
                    ftp.User = logon;
                    ftp.Password = password;
                }
                // Case-insensitive mapping; an empty or unrecognized sslmode leaves SSLStartMode
                // as it is.
                if (!string.IsNullOrEmpty(sslmode))
                {
                    if (string.Compare(sslmode, "None", true) == 0)
                        ftp.SSLStartMode = FtpSSLStartModes.sslNone;
                    else if (string.Compare(sslmode, "Automatic", true) == 0)
                        ftp.SSLStartMode = FtpSSLStartModes.sslAutomatic;
                    else if (string.Compare(sslmode, "Implicit", true) == 0)
                        ftp.SSLStartMode = FtpSSLStartModes.sslImplicit;
                    else if (string.Compare(sslmode, "Explicit", true) == 0)
                        ftp.SSLStartMode = FtpSSLStartModes.sslExplicit;
                }

                try
                {
                    ftp.Logon();
                }
                catch (IPWorksException e)
                {
                    reason += string.Format("{0} - *** Error *** {1} (Code: {2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString(), e.Code);
                    return false;
                }

                reason += string.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return true;
            }
            catch (Exception e)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }

            return false;
        }

        /// <summary>
        /// The port is handed directly to SSHLogon rather than set as a property, and the auth
        /// string chooses between keyboard-interactive and password modes.
        /// </summary>
        public static bool TestSFTP(string machine, int? port, string logon, string password, string auth, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string strPrologue = string.Format("{0} - Test {1}: Access of SFTP Server\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, strPrologue, false) == true)
                throw new MyUserException("User Cancelled");

            reason += strPrologue;

            try
            {
                MySftp sftp = new MySftp();
                sftp.RuntimeLicense = "YOUR_IPWORKSSSH_RUNTIME_LICENSE";
                // Makes the logon accept whatever host key the server presents, so the probe needs
                // no prior record of that key.
                sftp.Config("SSHAcceptAnyServerHostKey=true");

                if (!string.IsNullOrEmpty(logon))
                {
                    sftp.SSHUser = logon;
                    sftp.SSHPassword = password;
                }
                // Any auth value other than the two checked here leaves SSHAuthMode unchanged.
                if (!string.IsNullOrEmpty(auth))
                {
                    if (string.Compare(auth, "Keyboard Interactive", true) == 0)
                    {
                        sftp.SSHAuthMode = SftpSSHAuthModes.amKeyboardInteractive;
                        // The handler is attached only in keyboard-interactive mode, and before
                        // SSHLogon, because the prompts it answers are raised during that logon.
                        sftp.OnSSHKeyboardInteractive += sftp.Ssh_OnSSHKeyboardInteractive;
                    }
                    else if (string.Compare(auth, "Password", true) == 0)
                        sftp.SSHAuthMode = SftpSSHAuthModes.amPassword;
                }

                try
                {
                    // Falls back to 22 when port is null or not positive, so port 0 connects to 22
                    // while 2222 is used as given.
                    sftp.SSHLogon(machine, port != null && port > 0 ? (int)port : 22);
                }
                catch (IPWorksSSHException e)
                {
                    reason += string.Format("{0} - *** Error *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString(), e.Code);
                    return false;
                }

                reason += string.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return true;
            }
            catch (Exception e)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }

            return false;
        }

        /// <summary>
        /// Wraps the escaped value in single quotes so PowerShell treats it as literal text with no
        /// variable expansion. Embedded quotes are doubled, so O'Neil becomes 'O''Neil', and null
        /// becomes ''.
        /// </summary>
        static string QuotePSString(string value)
        {
            return "'" + CodeGeneration.EscapeSingleQuotedStringContent(value ?? string.Empty) + "'";
        }

        /// <summary>
        /// Signs in to Azure AD inside the given runspace using a certificate thumbprint.
        /// TestAzureAD runs its later queries in that same runspace and depends on this session. On
        /// failure the error text returned by RunScript is appended to reason.
        /// </summary>
        static bool TestAzureADWithThumbprint(Runspace runspace, string applicationId, string directoryId, string thumbprint, ref string reason)
        {
            string script = "$applicationID = " + QuotePSString(applicationId) + "\r\n" + "\r\n" +
                            "$tenantID = " + QuotePSString(directoryId) + "\r\n" + "\r\n" +
                            "$thumbprint = " + QuotePSString(thumbprint) + "\r\n" + "\r\n" +
                            "Connect-AzureAD -TenantId $tenantID -ApplicationId $applicationID -CertificateThumbprint $thumbprint" + "\r\n";

            // The script's output is discarded; only the success flag and the error message are
            // used.
            if (!runspace.RunScript(script, out Collection<PSObject> _, out string errormessage))
            {
                reason += string.Format("{0} - *** Error *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), errormessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true as soon as the sign-in succeeds. The role, domain and license queries
        /// afterwards only add lines and warnings and never change the result.
        /// </summary>
        public static bool TestAzureAD(string machine, string applicationId, string directoryId, string thumbprint, string organization, ref int iTestCount, ref string reason, out string SKU, out int SKUEnabled, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // Assigned up front so that every early return leaves SKU null and SKUEnabled 0.
            SKU = null;
            SKUEnabled = 0;

            string strPrologue = string.Format("{0} - Test {1}: Access of Azure Active Directory\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, strPrologue, false) == true)
                throw new MyUserException("User Cancelled");

            reason += strPrologue;

            // Missing identifiers end the test before any runspace is created.
            if (string.IsNullOrEmpty(applicationId))
            {
                reason += string.Format("{0} - *** SKIPPED *** Application Id is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            if (string.IsNullOrEmpty(directoryId))
            {
                reason += string.Format("{0} - *** SKIPPED *** Tenant or Directory Id is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            Runspace runspace = RunspaceFactory.CreateRunspace();
            runspace.Open();

            var moduleName = "AzureAD";
            string version = null;
            string errormessage = null;
            // The version reported here is written into the transcript; a missing module skips the
            // test and returns false.
            if (!runspace.GetInstalledModuleInfo(moduleName, out version, out errormessage))
            {
                reason += string.Format("{0} - *** SKIPPED *** PowerShell Module '{1}' is NOT installed\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName);
                return false;
            }
            reason += string.Format("{0} - PowerShell Module '{1}' (Version: {2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName, version);

            if (!TestAzureADWithThumbprint(runspace, applicationId, directoryId, thumbprint, ref reason))
                return false;

            // Collects each role's DisplayName; the list is used only for the transcript and the
            // administrator check.
            if (runspace.RunScript("Get-AzureADDirectoryRole | select DisplayName", out Collection<PSObject> psResult, out errormessage))
            {
                List<string> roles = new List<string>();
                foreach (var result in psResult)
                {
                    PSMemberInfoCollection<PSMemberInfo> psProperties = result.Members;
                    try
                    {
                        // A result whose property read throws is skipped. A null Value is added as
                        // null and appears as empty text when joined.
                        string role = psProperties["DisplayName"].Value?.ToString();
                        roles.Add(role);
                    }
                    catch (Exception) { }
                }
                reason += string.Format("{0} - [VALID] Registered App has roles: {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), string.Join(",", roles));

                // List.Contains matches exactly and case-sensitively, so a differently cased role
                // name still triggers the warning.
                if (!roles.Contains("Global Administrator"))
                    reason += string.Format("{0} - *** WARNING *** Logon App is not a Global Administrator\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
            }
            else
            {
                // The connection has already succeeded, so a failed role query only adds a warning
                // and the test still returns true.
                reason += string.Format("{0} - [VALID] Connected to Azure AD but failed to determine AD roles ({1})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), errormessage);

                reason += string.Format("{0} - *** WARNING *** Logon App might not have role of Global Administrator\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
            }

            if (runspace.RunScript("Get-AzureADDomain | select-object Name", out psResult, out errormessage))
            {
                List<string> domains = new List<string>();
                foreach (var result in psResult)
                {
                    PSMemberInfoCollection<PSMemberInfo> psProperties = result.Members;
                    try
                    {
                        string domain = psProperties["Name"].Value?.ToString();
                        domains.Add(domain);
                    }
                    catch (Exception) { }
                }
                reason += string.Format("{0} - Found Azure Domains: {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), string.Join(",", domains));

                // The organization must equal one of the domain names exactly, case included; an
                // empty organization skips the check.
                if (!string.IsNullOrEmpty(organization) && !domains.Contains(organization))
                    reason += string.Format("{0} - *** WARNING *** Organization '{1}' does not match Azure Domains\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), organization);
            }
            else
                reason += string.Format("{0} - [VALID] Connected to Azure AD But Failed to Find Azure Domains ({1})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), errormessage);

            // Expanding PrepaidUnits puts its Enabled, Suspended and Warning values on each result
            // alongside SkuPartNumber and ConsumedUnits, which is where the loop reads them.
            if (runspace.RunScript("Get-AzureADSubscribedSku | Select -Property SkuPartNumber, ConsumedUnits -ExpandProperty PrepaidUnits", out psResult, out errormessage))
            {
                string skuPartNumber = string.Empty;
                int consumedUnits = 0;
                int enabled = 0;
                foreach (var result in psResult)
                {
                    PSMemberInfoCollection<PSMemberInfo> psProperties = result.Members;
                    try
                    {
                        string SkuPartNumber = psProperties["SkuPartNumber"].Value?.ToString();
                        // Only part numbers starting with O365_BUSINESS count, in any case. A null
                        // part number throws here and the catch skips that row.
                        if (!SkuPartNumber.ToUpper().StartsWith("O365_BUSINESS"))
                            continue;

                        // If any of the four counts is missing or not an integer, int.Parse throws
                        // and the whole row is skipped.
                        int ConsumedUnits = int.Parse(psProperties["ConsumedUnits"].Value?.ToString());
                        int Enabled = int.Parse(psProperties["Enabled"].Value?.ToString());
                        int Suspended = int.Parse(psProperties["Suspended"].Value?.ToString());
                        int Warning = int.Parse(psProperties["Warning"].Value?.ToString());
                        // A SKU with any suspended units is ignored whatever its consumed count.
                        if (Suspended > 0)
                            continue;
                        // Keeps the SKU with the most consumed units. Because the test is >=, ties
                        // go to the later row: consumed counts of 3, 7, 7 select the second 7. A
                        // row with 0 units still beats the starting value of 0.
                        if (ConsumedUnits >= consumedUnits)
                        {
                            skuPartNumber = SkuPartNumber;
                            consumedUnits = ConsumedUnits;
                            enabled = Enabled;
                        }
                    }
                    catch (Exception) { }
                }
                // Empty means no row passed the filters, so the out values stay null and 0.
                if (string.IsNullOrEmpty(skuPartNumber))
                    reason += string.Format("{0} - *** WARNING *** Failed to determined Microsoft 365 License information\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                else
                {
                    SKU = skuPartNumber;
                    SKUEnabled = enabled;

                    // The n0 format adds group separators for the current culture; in en-US, 1234
                    // prints as "1,234".
                    reason += string.Format("{0} - Microsoft 365 License ({1}): {2:n0} (ConsumedUnits) {3:n0} (Enabled)\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), skuPartNumber, consumedUnits, enabled);
                }
            }
            else
                reason += string.Format("{0} - *** WARNING *** Failed to determined SKU information\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));

            return true;
        }

        // https://learn.microsoft.com/en-us/powershell/exchange/app-only-auth-powershell-v2?view=exchange-ps
        // https://learn.microsoft.com/en-us/powershell/exchange/connect-to-exchange-online-powershell#sharepoint-online-urls-using-certificate-based-authentication-with-app-only-authentication
        // https://learn.microsoft.com/en-us/exchange/permissions-exo/role-based-access-control-app-only-auth#grant-a-management-role-to-a-service-principal-by-using-the-exchange-admin-center-eac
        // https://learn.microsoft.com/en-us/exchange/permissions-exo/security-principles#add-a-service-principal-to-the-organization-management-role-group
        public static bool TestExchangeOnline(string machine, string applicationId, string thumbprint, string organization, string spUrl, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // Connects to Exchange Online with an app ID and certificate, then reports whether the
            // tenant's SharePoint URL matches the one supplied. This probe requires all three of
            // applicationId, organization and thumbprint.
            string strPrologue = string.Format("{0} - Test {1}: Access of Exchange Online\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, strPrologue, false) == true)
                throw new MyUserException("User Cancelled");

            reason += strPrologue;

            if (string.IsNullOrEmpty(applicationId))
            {
                reason += string.Format("{0} - *** SKIPPED *** Application Id is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            if (string.IsNullOrEmpty(organization))
            {
                reason += string.Format("{0} - *** SKIPPED *** Organization Name is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            if (string.IsNullOrEmpty(thumbprint))
            {
                reason += string.Format("{0} - *** SKIPPED *** Certificate Thumbprint is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            bool bValid = true;

            Runspace runspace = RunspaceFactory.CreateRunspace();
            runspace.Open();

            var moduleName = "ExchangeOnlineManagement";
            string version = null;
            string errormessage = null;
            if (!runspace.GetInstalledModuleInfo(moduleName, out version, out errormessage))
            {
                reason += string.Format("{0} - *** SKIPPED *** PowerShell Module '{1}' is NOT installed\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName);
                return false;
            }
            reason += string.Format("{0} - PowerShell Module: {1} ({2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName, version);

            // The URL is saved to a variable before disconnecting and emitted on the last line, so
            // it is the pipeline's output while the session has already been closed.
            string script = "$applicationID = " + QuotePSString(applicationId) + "\r\n" + "\r\n" +
                            "$organization = " + QuotePSString(organization) + "\r\n" + "\r\n" +
                            "$thumbprint = " + QuotePSString(thumbprint) + "\r\n" + "\r\n" +
                            "Connect-ExchangeOnline -CertificateThumbPrint $thumbprint -AppID $applicationID -Organization $organization" + "\r\n" + "\r\n" +
                            "$SharePointURL = (Get-OrganizationConfig).SharePointURL" + "\r\n" + "\r\n" +
                            "Disconnect-ExchangeOnline -confirm:$false" + "\r\n" + "\r\n" +
                            "$SharePointURL" + "\r\n";

            // A pipeline is used directly rather than RunScript, so its final state and its error
            // stream can be checked separately below.
            Pipeline pipeline = runspace.CreatePipeline(script);

            try
            {
                Collection<PSObject> psRes = pipeline.Invoke();
                // A pipeline that did not reach Completed fails the test without detail.
                if (pipeline.PipelineStateInfo.State != PipelineState.Completed)
                {
                    reason += string.Format("{0} - *** Error *** Failed to connect\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                    return false;
                }

                // Non-terminating errors collect here without throwing. Any one of them fails the
                // test even if a URL was returned, and ReadToEnd drains all of them into the
                // transcript.
                PipelineReader<object> errors = pipeline.Error;
                if (errors != null && errors.Count > 0)
                {
                    foreach (var error in errors.ReadToEnd())
                        reason += string.Format("{0} - *** Error *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), error.ToString());

                    return false;
                }

                if (!string.IsNullOrEmpty(spUrl) && !spUrl.ToLower().StartsWith("http://") && !spUrl.ToLower().StartsWith("https://"))
                    spUrl = "https://" + spUrl;

                string spOurl = string.Empty;
                foreach (var result in psRes)
                {
                    spOurl = result.ToString().TrimEnd(new char[] { '/' });
                    break;
                }
                reason += string.Format("{0} - [VALID]", DateTime.UtcNow.ToString("HH:mm:ss"));

                // The comparison is case-sensitive. If the script returned nothing and spUrl is
                // also empty, both are empty and the "Matched" branch is taken with a blank URL.
                if (spUrl == spOurl)
                    reason += string.Format(" Matched SharePoint URL: {0}", spOurl);
                else if (string.IsNullOrEmpty(spUrl))
                    reason += string.Format(" *** Use SharePoint URL: {0}", spOurl);
                else
                    reason += string.Format(" *** Wrong SharePoint URL specified. Use discovered value: {0}", spOurl);
                // This probe ends its block with a single newline rather than the three blank
                // lines the other probes append.
                reason += Environment.NewLine;
            }
            catch (RuntimeException e)
            {
                // Terminating PowerShell errors arrive as RuntimeException and are labelled
                // separately from other exceptions; both fail the test.
                reason += string.Format("{0} - *** Runtime Error *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                return false;
            }
            catch (Exception e)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                return false;
            }

            return bValid;
        }
    }
}
