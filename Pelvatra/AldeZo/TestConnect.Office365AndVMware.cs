/*
 * Runs connection checks against SharePoint Online, Microsoft Teams, on-premises Exchange,
 * installed PowerShell modules and VMware objects, mostly by running PowerShell in a fresh
 * runspace. Most public test methods follow the same steps. They increment the shared iTestCount
 * and report a progress line through the optional callback, which can cancel the run by returning
 * true; that raises MyUserException. They then append UTC-timestamped lines to the ref reason text
 * and return true only on a clean result. TestOffice365 runs four service checks in a fixed order,
 * passing the same counter and report text through each. The connection-level TestVMware overload
 * connects to vCenter, hands the runspace to the other overload, and disconnects afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;

using nsoftware.IPWorks;

using log4net;

using PelvatraCommon;

namespace AldeZo
{
    public static partial class TestConnect
    {
        /// <summary>
        /// Test SharePoint Online
        /// </summary>
        /// <param name="reason"></param>
        /// <returns>true - success, false - error</returns>
        public static bool TestSharePointOnline(string machine, string applicationId, string thumbprint, string organization, string spUrl, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // The prefix increment numbers the test before formatting it, so a counter of 0 on
            // entry produces "Test 1" and leaves 1 for the next test in the same run.
            var updateString = string.Format("{0} - Test {1}: Access of SharePoint Online\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            // The comparison with true treats a null callback, or a callback returning false, as
            // "continue"; only an explicit true cancels, and it does so before anything is written
            // to reason.
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            // The header goes into reason before the inputs are validated, so any SKIPPED line
            // below appears under its own test heading.
            reason += updateString;


            // Inputs are checked in this order and the first missing one ends the test with false
            // before any runspace is created; later missing inputs are not reported. machine is
            // not used in this method.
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
            if (string.IsNullOrEmpty(spUrl))
            {
                reason += string.Format("{0} - *** SKIPPED *** SharePoint URL is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }
            if (string.IsNullOrEmpty(thumbprint))
            {
                reason += string.Format("{0} - *** SKIPPED *** Certificate Thumbprint is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            bool result;

            // Each call creates and disposes its own runspace, so no module imports or connections
            // carry over between tests.
            using (var runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();


                // Check that the PowerShell Module is installed

                var moduleName = "SharePointPnPPowerShellOnline";
                string strModuleVersion;
                string strModulePath;

                // The module lookup runs inside this runspace; if the module is not found, the
                // test counts as skipped and returns false rather than attempting the connect.
                if (!PSExtensions.GetInstalledModuleInfo(runspace, moduleName, out strModuleVersion, out strModulePath))
                {
                    reason += string.Format("{0} - *** SKIPPED *** PowerShell Module '{1}' is NOT installed\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName);

                    return false;
                }

                reason += String.Format("{0} - PowerShell Module: {1} ({2})\r\n",
                    DateTime.UtcNow.ToString("HH:mm:ss"), moduleName, strModuleVersion);

                // Values are handed to the script as session variables instead of being pasted
                // into the script text, so characters in them cannot change the script's syntax.
                runspace.SessionStateProxy.SetVariable("applicationID", applicationId);
                runspace.SessionStateProxy.SetVariable("organization", organization);
                runspace.SessionStateProxy.SetVariable("thumbprint", thumbprint);
                runspace.SessionStateProxy.SetVariable("SharePointURL", spUrl);

                string command = "";

                {
                    // The script connects and then immediately disconnects; the test only proves
                    // that Connect-PnPOnline succeeds with the certificate and app credentials.
                    command += "Connect-PnPOnline -Url $SharePointURL -ClientId $applicationID -Tenant $organization -Thumbprint $thumbprint -WarningAction Ignore\r\n";
                }
                command += "\r\nDisconnect-PnPOnline\r\n";

                using (Pipeline pipeline = runspace.CreatePipeline(command))
                {
                    try
                    {
                        // The returned objects are ignored. Non-terminating errors are collected
                        // in pipeline.Error, and terminating errors surface as exceptions caught
                        // below.
                        pipeline.Invoke();

                        //
                        // Error Handling
                        //
                        if (pipeline.PipelineStateInfo.State != PipelineState.Completed)
                        {
                            reason += String.Format("{0} - *** Error *** Failed to connect\r\n",
                                                        DateTime.UtcNow.ToString("HH:mm:ss"));
                            result = false;
                        }
                        else
                        {
                            // A Completed state is not enough on its own. Non-terminating errors,
                            // such as a failed connect, leave the pipeline Completed but add
                            // records to Error. Each record is written on its own line and the
                            // test fails.
                            var pipelineErrorReader = pipeline.Error;
                            if (pipelineErrorReader != null && pipelineErrorReader.Count > 0)
                            {
                                foreach (var error in pipelineErrorReader.ReadToEnd())
                                {
                                    reason += String.Format("{0} - *** Error *** {1}\r\n",
                                                        DateTime.UtcNow.ToString("HH:mm:ss"), error);
                                }

                                result = false;
                            }
                            else
                            {
                                reason += String.Format("{0} - [VALID]\r\n",
                                                        DateTime.UtcNow.ToString("HH:mm:ss"));
                                result = true;
                            }
                        }
                    }
                    catch (RuntimeException e)
                    {
                        // RuntimeException covers PowerShell terminating errors. It must be caught
                        // before the general Exception handler, which handles any other failure in
                        // the same way with a different label.
                        reason += String.Format("{0} - *** Runtime Error *** {1}\r\n",
                            DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                        return false;
                    }
                    catch (Exception e)
                    {
                        reason += String.Format("{0} - *** Exception *** {1}\r\n",
                            DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                        return false;
                    }
                }
            }

            // Every path that does not return early inside the pipeline block assigns result, so
            // this returns the outcome of the error checks above.
            return result;
        }

        /// <summary>
        /// Test Microsoft Teams
        /// </summary>
        /// <param name="reason"></param>
        /// <returns>true - success, false - error</returns>
        public static bool TestMicrosoftTeams(string machine, string applicationId, string directoryId, string thumbprint, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // This follows the SharePoint test's pattern; only the required inputs, the module
            // name and the script differ.
            var updateString = string.Format("{0} - Test {1}: Access of Microsoft Teams\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += updateString;


            if (string.IsNullOrEmpty(applicationId))
            {
                reason += string.Format("{0} - *** SKIPPED *** Application Id is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            // directoryId is what the script passes as -TenantId; a missing value skips the test
            // before the runspace is opened.
            if (string.IsNullOrEmpty(directoryId))
            {
                reason += string.Format("{0} - *** SKIPPED *** Tenant or Directory Id is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            if (string.IsNullOrEmpty(thumbprint))
            {
                reason += string.Format("{0} - *** SKIPPED *** Certificate Thumbprint is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            bool result;

            using (var runspace = RunspaceFactory.CreateRunspace())
            {
                runspace.Open();

                // Check that the PowerShell Module is installed

                var moduleName = "MicrosoftTeams";
                string strModuleVersion;
                string strModulePath;

                if (!PSExtensions.GetInstalledModuleInfo(runspace, moduleName, out strModuleVersion, out strModulePath))
                {
                    reason += string.Format("{0} - *** SKIPPED *** PowerShell Module '{1}' is NOT installed\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName);

                    return false;
                }

                // Unlike the SharePoint test, the success line labels the module as found and
                // states the version explicitly; callers reading reason see a different wording
                // here.
                reason += string.Format("{0} - Found installed PowerShell Module '{1}' (Version: {2})\r\n",
                    DateTime.UtcNow.ToString("HH:mm:ss"), moduleName, strModuleVersion);

                runspace.SessionStateProxy.SetVariable("applicationID", applicationId);
                runspace.SessionStateProxy.SetVariable("tenantID", directoryId);
                runspace.SessionStateProxy.SetVariable("thumbprint", thumbprint);

                // Certificate-based app login followed by disconnect; only the success or failure
                // of Connect-MicrosoftTeams is being tested.
                string scriptText = "Connect-MicrosoftTeams -CertificateThumbPrint $thumbprint -ApplicationId $applicationID -TenantId $tenantID\r\n\r\n" +
                                    "Disconnect-MicrosoftTeams\r\n";

                using (Pipeline pipeline = runspace.CreatePipeline(scriptText))
                {
                    try
                    {
                        pipeline.Invoke();

                        //
                        // Error Handling
                        //
                        if (pipeline.PipelineStateInfo.State != PipelineState.Completed)
                        {
                            reason += String.Format("{0} - *** Error *** Failed to connect\r\n",
                                                        DateTime.UtcNow.ToString("HH:mm:ss"));
                            result = false;
                        }
                        else
                        {
                            var pipelineErrorReader = pipeline.Error;
                            // The same rule as the SharePoint test applies: any error record makes
                            // the test fail even when the pipeline state is Completed.
                            if (pipelineErrorReader != null && pipelineErrorReader.Count > 0)
                            {
                                foreach (var error in pipelineErrorReader.ReadToEnd())
                                {
                                    reason += String.Format("{0} - *** Error *** {1}\r\n",
                                                        DateTime.UtcNow.ToString("HH:mm:ss"), error);
                                }

                                result = false;
                            }
                            else
                            {
                                reason += String.Format("{0} - [VALID]\r\n",
                                                        DateTime.UtcNow.ToString("HH:mm:ss"));
                                result = true;
                            }
                        }
                    }
                    catch (RuntimeException e)
                    {
                        reason += String.Format("{0} - *** Runtime Error *** {1}\r\n",
                            DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                        return false;
                    }
                    catch (Exception e)
                    {
                        reason += String.Format("{0} - *** Exception *** {1}\r\n",
                            DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                        return false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Test Microsoft 365 Administration
        /// </summary>
        /// <param name="reason"></param>
        /// <returns>true - success, false - error</returns>
        public static bool TestOffice365(string machine, string applicationId,  string directoryId, string thumbprint, string organization, string spUrl, ref int iTestCount, ref string reason, out string SKU, out int SKUEnabled, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // Only the Azure AD check fills the SKU out values.
            var result1 = TestAzureAD(machine, applicationId, directoryId, thumbprint, organization, ref iTestCount, ref reason, out SKU, out SKUEnabled, fnUpdateTestConnectStatus);

            // The blank lines separate each service's section in the combined report; every
            // sub-test runs whatever the earlier ones returned.
            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;

            // Exchange Online receives spUrl and organization but not directoryId; the same
            // applicationId and thumbprint are reused across all four checks.
            var result2 = TestExchangeOnline(machine, applicationId, thumbprint, organization, spUrl, ref iTestCount, ref reason, fnUpdateTestConnectStatus);

            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;

            var result3 = TestSharePointOnline(machine, applicationId, thumbprint, organization, spUrl, ref iTestCount, ref reason, fnUpdateTestConnectStatus);

            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;

            var result4 = TestMicrosoftTeams(machine, applicationId, directoryId, thumbprint,ref iTestCount, ref reason, fnUpdateTestConnectStatus);    

            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;


            // The four results were all computed above, so short-circuiting here skips no test;
            // the overall result is true only if every service passed.
            return result1 && result2 && result3 && result4;
        }

        /// <summary>
        /// Test Generic Object
        /// </summary>
        /// <param name="reason"></param>
        /// <returns>true - success, false - error</returns>
        public static bool TestGeneric(string machine, Guid  objectUUID, string logon, string password, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // Unlike the other tests, the callback receives only the bare word "Generic", and the
            // counter is incremented afterwards, inside the reason line.
            var updateString = "Generic";
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += string.Format("{0} - Test {1}: Access of Generic Object\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);

            reason += string.Format("{0} - *** NOT TESTED *** \r\n", DateTime.UtcNow.ToString("HH:mm:ss"));

            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;

            // No connection is attempted for a generic object; the test is logged as NOT TESTED
            // and always reports false.
            return false;
        }

        /// <summary>
        /// Test EAP
        /// </summary>
        /// <param name="reason"></param>
        /// <returns>true - success, false - error</returns>
        public static bool TestEAP(string machine, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // The counter is incremented and the header sent before the cancellation check,
            // following the standard pattern.
            var updateString = string.Format("{0} - Test {1}: Access of Enterprise Application Object\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += updateString;
           
            reason += string.Format("{0} - *** NOT TESTED *** \r\n", DateTime.UtcNow.ToString("HH:mm:ss"));

            // This returns false without appending the three separating blank lines that
            // TestGeneric adds.
            return false;
        }

        /// <summary>
        /// Uses a test number and logs "Not Configured" so the report still shows an Exchange entry
        /// when no server is set; it always returns false.
        /// </summary>
        public static bool TestExchangeNotConfigured(ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            var updateString = string.Format("{0} - Test {1}: Access of Exchange Server\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");
            
            reason += updateString;
            reason += string.Format("{0} - *** Not Configured ***\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));

            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;

            return false;
        }


        /// <summary>
        /// Test Exchange Server
        /// </summary>
        /// <param name="sExchangeServer"></param>
        /// <param name="sWindowsLogon"></param>
        /// <param name="sLogonPassword"></param>
        /// <param name="sConnectionUri"></param>
        /// <param name="iAuthentication"></param>
        /// <param name="bSSL"></param>
        /// <param name="iTestCount"></param>
        /// <param name="reason"></param>
        /// <param name="iVersion"></param>
        /// <returns></returns>
		public static bool TestExchangeServer(string sExchangeServer, string sWindowsLogon, string sLogonPassword, string sConnectionUri, int iAuthentication, bool bSSL, ref int iTestCount, ref string reason, out int? iVersion, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // out parameters must be assigned before any return or exception, so iVersion is set
            // first to cover every exit path below.
            iVersion = null;

            var updateString = string.Format("{0} - Test {1}: Access of Exchange Server ({2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, sExchangeServer);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += updateString;

            Runspace runspace = null;
            var bSessionCreated = false;
            var errMsg = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(sConnectionUri))
                {
                    sConnectionUri = string.Format("http://{0}/powershell?serializationLevel=Full", sExchangeServer);
                }

                // The runspace is not in a using block because the finally block must remove the
                // remote session before the runspace is closed.
                runspace = RunspaceFactory.CreateRunspace();
                runspace.Open();

                // This imports a remote session bound to the Exchange configuration name. On
                // failure the error text is reported, and bSessionCreated stays false so the
                // finally block only closes the runspace.
                if (!PelvatraAtlasPSHelper.PSExtensions.ImportRemoteSession(runspace, sWindowsLogon, sLogonPassword, sConnectionUri, "http://schemas.microsoft.com/powershell/Microsoft.Exchange", iAuthentication, bSSL, out errMsg))
                {
                    reason += string.Format("{0} - *** Could not connect to remote session '{1}', Error: {2}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), sConnectionUri, errMsg);
                    return false;
                }

                // This flag is set only after a successful import, so RemoveRemoteSession is
                // called only when a session actually exists.
                bSessionCreated = true;

                runspace.SessionStateProxy.SetVariable("exchangeServer", sExchangeServer);

                // The server name goes in through a variable, and only the role and version
                // properties are selected from the result.
                var cmdText = "Get-ExchangeServer $exchangeServer|Select ServerRole, ExchangeVersion";

                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    pipeline.Commands.AddScript(cmdText);

                    var psOutCol = pipeline.Invoke();

                    // errMsg is cleared so that text left from the import call is not mixed into
                    // the pipeline error report.
                    errMsg = string.Empty;

                    var pipelineErrorReader = pipeline.Error;
                    if (pipelineErrorReader != null && pipelineErrorReader.Count > 0)
                    {
                        // Multiple error records are joined with newlines into one message, for
                        // example two errors become "first\r\nsecond".
                        foreach (var error in pipelineErrorReader.ReadToEnd())
                        {
                            if (errMsg.Length > 0)
                            {
                                errMsg += Environment.NewLine;
                            }
                            errMsg += error.ToString();
                        }

                        reason += string.Format("{0} - *** Failed to connect to Exchange Server. {1}\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"), errMsg);
                        return false;
                    }
                    else
                    {
                        // Scan rows
                        foreach (var arr in psOutCol)
                        {
                            // Only the first returned row is examined, since the loop returns on
                            // it. A null property Value formats as an empty field in the VALID
                            // line.
                            PSMemberInfoCollection<PSMemberInfo> members = arr.Members;

                            var sRole = members["ServerRole"].Value?.ToString();
                            var sVersion = members["ExchangeVersion"].Value?.ToString();

                            reason += string.Format("{0} - [VALID] Exchange Version ={1}, Role: {2}\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"), sVersion, sRole);

                            return true;
                        }

                        // This is reached only when the command produced neither errors nor rows,
                        // which is treated as a failure.
                        reason += string.Format("{0} - *** Empty result is returned\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"));
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                // This catches failures anywhere above, including runspace creation and opening,
                // and reports them as a failed connection instead of propagating.
                reason += string.Format("{0} - *** Failed to connect to Exchange Server. Exception: {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                return false;
            }
            finally
            {
                // The finally block runs after every return above, including the successful one;
                // the remote session is removed before the runspace is closed.
                if (bSessionCreated)
                {
                    PelvatraAtlasPSHelper.PSExtensions.RemoveRemoteSession(runspace);
                }

                if (runspace != null)
                {
                    // Errors from Close or Dispose are swallowed so they cannot replace the result
                    // already being returned.
                    try
                    {
                        runspace.Close();
                        runspace.Dispose();
                    }
                    catch
                    { }
                }
            }
        }

        public static bool TestPSModuleInstalled(string module, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            var updateString = string.Format("{0} - Test {1}: PowerShell Module '{2}'\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, module);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.REQ_WO_IN_PROGRESS, updateString, false) == true)
                throw new MyUserException("User Cancelled");

            reason += updateString;

            // The try/finally appends the three separating newlines on every exit, including the
            // not-installed return and any exception from the runspace.
            try
            {
                using (var runspace = RunspaceFactory.CreateRunspace())
                {
                    runspace.Open();

                    string moduleVersion;
                    string moduleInstallpath;

                    // The module's version is reported, but its install path is read and not used.
                    if (!PSExtensions.GetInstalledModuleInfo(runspace, module, out moduleVersion, out moduleInstallpath))
                    {
                        reason += string.Format("{0} - *** NOT INSTALLED ***\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                        return false;
                    }

                    // The success line ends with an extra blank line, in addition to the
                    // separators the finally block adds.
                    reason += string.Format("{0} - [VALID] Version: {1}\r\n\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleVersion);
                    return true;
                }
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
        }

        /// <summary>
        /// The runspace must already be connected to a VI server, as the other overload arranges. A
        /// null type means a virtual machine, a known type selects a script, and an unknown value
        /// throws.
        /// </summary>
        public static bool TestVMware(System.Management.Automation.Runspaces.Runspace runspace, string vmobject, PelvatraAtlasCommon.VMwareObjectType? type, out bool bFound, out string overallStatus)
        {
            string text;

            bFound = false;
            overallStatus = string.Empty;
            // "green" is the status a virtual machine, resource pool or datacenter must report to
            // pass; hosts and clusters are judged differently below.
            var targetValue = "green";

            var result = false;

            if (!type.HasValue)
            {
                // Braces are doubled because these are interpolated strings. Each script throws
                // when no object or several objects match, so an ambiguous name fails instead of
                // picking one.
                text =
                    $"$vm = get-vm $name\r\n" +
                    $"if (-not $vm) {{ throw \"There is no matching VM\" }}\r\n" +
                    $"if ($vm -is [array]) {{ throw \"There are multiple VM matching internal name\" }}\r\n" +
                    "$vw = get-view $vm.id\r\n" +
                    "$vw | select-object OverallStatus\r\n";
            }
            else
            {
                switch (type.Value)
                {
                    // VMWare Host
                    case PelvatraAtlasCommon.VMwareObjectType.et_host:
                        {
                            // Hosts are checked by emitting the host object itself, whose State
                            // property is read below rather than OverallStatus.
                            text =
                                $"$vm = get-vmhost $name\r\n" +
                                $"if (-not $vm) {{ throw \"There is no matching ESX Host\" }}\r\n" +
                                $"if ($vm -is [array]) {{ throw \"There are multiple ESX Hosts matching internal name\" }}\r\n" +
                                $"$vm\r\n";
                        }
                        // Hosts are actually judged by the literal "Connected" in the result loop;
                        // this assignment is not read on that path.
                        targetValue = "Connected"; // "Connected" or "NotResponding"
                        break;
                    // VMWare Resource Pool
                    case PelvatraAtlasCommon.VMwareObjectType.et_resourcepool:
                        {
                            // For a resource pool, OverallStatus is read from the view's
                            // summary.runtime rather than from the view itself.
                            text =
                                    $"$vm = get-resourcepool $name\r\n" +
                                    $"if (-not $vm) {{ throw \"There is no matching Resource Pool\" }}\r\n" +
                                    $"if ($vm -is [array]) {{ throw \"There are multiple Resource Pools matching internal name\" }}\r\n" +

                                    "$vw = get-view $vm.id\r\n" +
                                    "$vw.summary.runtime | select-object OverallStatus\r\n";

                        }
                        targetValue = "green";
                        break;
                    // VMWare Datacenter
                    case PelvatraAtlasCommon.VMwareObjectType.et_datacenter:
                        {                            
                            text =
                                $"$vm = get-datacenter $name\r\n" +
                                $"if (-not $vm) {{ throw \"There is no matching Datacenter\" }}\r\n" +
                                $"if ($vm -is [array]) {{ throw \"There are multiple Datacenters matching internal name\" }}\r\n" +
                                $"$vw = get-view $vm.id\r\n" +
                                "$vw | select-object OverallStatus\r\n";
                        }
                        targetValue = "green";
                        break;
                    // VMware Cluster
                    case PelvatraAtlasCommon.VMwareObjectType.et_cluster:
                        {
                            // The cluster object itself is emitted; its presence alone decides the
                            // result below.
                            text =
                                $"$vm = get-cluster $name\r\n" +
                                $"if (-not $vm) {{ throw \"There is no matching Cluster\" }}\r\n" +
                                $"if ($vm -is [array]) {{ throw \"There are multiple Clusters matching internal name\" }}\r\n" +
                                $"$vm\r\n";
                        }

                        // NOTE: there is no 'OverallStatus' in the resulted PSObject, therefore, until there is more details we 
                        // simply return 'true' as we know that Cluster exists
                        break;

                    // Any enum value without a script throws instead of running an empty script.
                    default:
                        throw new MyUserException("Unknown VMware Object Type");
                }
            }

            Collection<System.Management.Automation.PSObject> vmInfoPSList;
            string errMsg;

            // The scripts all refer to $name, so the object name must be set in the session before
            // RunScript runs.
            runspace.SessionStateProxy.SetVariable("name", vmobject);

            // Script failures, including the not-found and multiple-match throws, come back as
            // MyUserException carrying errMsg, not as a false return with bFound false.
            if (!runspace.RunScript(text, out vmInfoPSList, out errMsg))
            {
                throw new MyUserException("Failed to get VMware Object OverallStatus. {0}", errMsg);
            }
            

            // Only the first returned object is used, since every branch breaks. An empty list
            // leaves bFound false, overallStatus empty and the result false.
            foreach (System.Management.Automation.PSObject vmInfoPS in vmInfoPSList)
            {
                PSMemberInfoCollection<PSMemberInfo> arrInfoVM;

                arrInfoVM = vmInfoPS.Members;

                if (type == PelvatraAtlasCommon.VMwareObjectType.et_host)//ESXi
                {
                    // The comparison ignores case, so "connected" passes and "NotResponding"
                    // fails. A null State gives a null status, which never matches.
                    overallStatus = arrInfoVM["State"].Value != null ? arrInfoVM["State"].Value.ToString() : null;
                    bFound = true;                    
                    result = string.Compare(overallStatus, "Connected", true) == 0;
                    break;
                }
                // NOTE: there is no 'OverallStatus' in the resulted PSObject, therefore, until there is more details we
                // simply return 'true' as we know that Cluster exists
                else if (type == PelvatraAtlasCommon.VMwareObjectType.et_cluster)//cluster
                {
                    bFound = true;
                    result = true;
                    // Clusters always report "Available" and pass once any object is returned.
                    overallStatus = "Available";
                    break;
                }
                else
                {
                    overallStatus = arrInfoVM["OverallStatus"].Value != null ? arrInfoVM["OverallStatus"].Value.ToString() : null;
                    bFound = true;                    
                    // Case is ignored, so "Green" passes, while "yellow" or a null status against
                    // "green" fails.
                    result = string.Compare(overallStatus, targetValue, true) == 0;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Opens its own runspace, connects to vCenter with the given credentials and port, and
        /// delegates the check to the runspace overload. Exceptions are not caught here and
        /// propagate to the caller.
        /// </summary>
        public static bool TestVMware(string vmobject, PelvatraAtlasCommon.VMwareObjectType? type, string vCenter, Int32? port, bool bNoHttps, string logon, string password, out bool bConnected, out bool bFound, out string overallStatus)
        {
            bFound = false;
            overallStatus = string.Empty;

            using (var runspace = RunspaceFactory.CreateRunspace())
            {
                // bConnected is assigned before anything can throw, so all three out values are
                // set even if opening or connecting fails.
                bConnected = false;
                try
                {
                    runspace.Open();

                    runspace.ConnectVIServer(vCenter, logon, password, port, bNoHttps);
                    // The flag is set only after ConnectVIServer returns, so DisconnectVIServer
                    // runs only for a connection that was actually made.
                    bConnected = true;

                    // Returning from inside the try still runs the finally block, which
                    // disconnects; the using block then disposes the runspace.
                    return TestVMware(runspace, vmobject, type, out bFound, out overallStatus);
                }
                finally
                {
                    if (bConnected)
                    {
                        runspace.DisconnectVIServer();
                    }
                }
            }
        }
    }
}
