/*
 * Uploads patch files to a file-sending service, runs the integrity check sequence, configures
 * alert mail, restarts engine services, writes registry settings and checks engine names against
 * the databases. All of it works through GlobalVariables, so these methods share state rather than
 * passing it. CheckIntegrity runs every test in a fixed order with one result counter, then
 * exports, stitches the logs and emails them only if the mail settings report as configured.
 * ConfigureEmail reads those mail settings and warns when email is requested but unavailable.
 * UploadFile logs in once and reuses the token for every file's upload and progress polling.
 */
using PelvatraCommon;
using PelvatraGSO_DATA.Models;
using PelvatraOmegaCommon;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// Works out the recipients, logs in to get a token, then uploads each path in g_Patches
        /// one at a time while a background task polls progress. A MyUserException from login or
        /// from any upload stops the whole method, so later files are not sent.
        /// </summary>
        static void UploadFile()
        {
            var token = String.Empty;

            // Holds the recipient string that goes both into the login body and into each upload's
            // query string.
            var tos = String.Empty;
            // With no extra addresses configured, only the built-in support recipient is used.
            if (String.IsNullOrEmpty(GlobalVariables.g_additional_email))
            {
                tos = "Support@vendor.example";
            }
            else
            {
                // Splits on comma or semicolon and trims each entry, so "a, b;c" gives three
                // entries. A trailing separator leaves an empty entry, which then fails the domain
                // check below.
                var list = GlobalVariables.g_additional_email.Split(new char[] { ',', ';' }).Select(p => p.Trim()).ToList();
                // Every entry must end with one of the two allowed domains (case-insensitive) or
                // equal the sender. Otherwise nothing is sent and the exception is thrown before
                // any network call.
                if (list.Any(m => !m.ToLower().EndsWith("@vendor.example")
                    && !m.ToLower().EndsWith("@vendorsoftware.example")
                    && m.ToLower() != GlobalVariables.g_SendFrom.ToLower()))
                {
                    throw new MyUserException("To addresses should use Pelvatra's domains");
                }

                // If the sender is already listed, the string is kept as typed, separators
                // included. Otherwise the sender is appended and the entries are rejoined with
                // ';', so "a, b" becomes "a;b;sender".
                if (list.Any(m => m.ToLower() == GlobalVariables.g_SendFrom.ToLower()))
                {
                    tos = GlobalVariables.g_additional_email;
                }
                else
                {
                    list.Add(GlobalVariables.g_SendFrom);
                    tos = string.Join(";", list);
                }
            }

            var baseUrl = "https://send2.vendor.example";
            // This client is used only for login and is disposed once the token is read.
            using (var httpClient = new HttpClient())
            {
                httpClient.BaseAddress = new Uri(baseUrl);

                //async login first
                var myContent = JsonConvert.SerializeObject(new
                {
                    From = GlobalVariables.g_SendFrom,
                    To = tos
                }, Formatting.Indented,
                new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                    NullValueHandling = NullValueHandling.Ignore
                });
                var postTask = httpClient.PostAsync("/api/login2", new StringContent(myContent, Encoding.UTF8, "application/json"));
                // Blocking on each task keeps the method synchronous. The same Wait/Result pattern
                // is used for every HTTP call here.
                postTask.Wait();
                var response = postTask.Result;

                if (!response.IsSuccessStatusCode)
                {
                    throw new MyUserException("Login failed: {0}", response.StatusCode);
                }

                var readTask = response.Content.ReadAsStringAsync();
                readTask.Wait();
                // The token is read from the "token" property of the JSON reply.
                dynamic resultData = JObject.Parse(readTask.Result);
                token = resultData.token;
            }

            // Each file is opened twice: once to compute the checksum and once as the upload
            // stream. That way the upload starts at position zero regardless of how far the
            // checksum read went.
            foreach (var filePath in GlobalVariables.g_Patches)
            {
                //get crc32
                var crc32Value = string.Empty;
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // "X8" gives eight uppercase hex digits with leading zeros, e.g. 255 becomes
                    // "000000FF".
                    crc32Value = CRC32.Calculate(fs).ToString("X8");
                }

                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    var content = new MultipartFormDataContent();
                    // StreamContent reads fs while the post is in progress. The enclosing using
                    // keeps the file open until PostAsync has been waited on.
                    var fileContent = new StreamContent(fs);
                    fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    content.Add(fileContent, "file", Path.GetFileName(filePath));

                    //monitor progress:
                    var uploadTaskCompletion = false;
                    // Runs without being awaited. It uses its own HttpClient with the same token,
                    // so polling goes on while the upload below blocks.
                    Task.Factory.StartNew(() =>
                    {
                        var progress = 0d;
                        using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(30) })
                        {
                            client.BaseAddress = new Uri(baseUrl);
                            client.DefaultRequestHeaders.Authorization =
                                new System.Net.Http.Headers.AuthenticationHeaderValue(token);

                            bool printed = false;
                            while (progress < 100 && !uploadTaskCompletion)
                            {
                                var result = client.GetAsync("/api/sendfile/progress");
                                result.Wait();
                                var response = result.Result;

                                // A failed status call prints a dot and tries again.
                                if (!response.IsSuccessStatusCode)
                                {
                                    Console.Write(".");
                                    continue;
                                }

                                var readTask = response.Content.ReadAsStringAsync();
                                readTask.Wait();

                                dynamic resultData = JObject.Parse(readTask.Result);
                                // "Initiated" is announced only once through the printed flag. Any
                                // other status is printed on every poll.
                                if (String.Equals((string)resultData.status, "Initiated", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (!printed)
                                    {
                                        printed = true;
                                        Console.WriteLine("Server Status: Upload initiated, waiting for the client to finish sending the file...");
                                    }
                                }
                                else
                                {
                                    if (String.IsNullOrEmpty((string)resultData.description))
                                    {
                                        // Progress is rounded to two places and shows 0 when
                                        // absent, e.g. 42.567 prints as 42.57.
                                        Console.WriteLine($"Server Status: {resultData.status}. Progress: {Math.Round((double?)resultData?.progress ?? 0, 2)}%");
                                    }
                                    else
                                    {
                                        // The description is appended only when the server sends a
                                        // non-empty one.
                                        Console.WriteLine($"Server Status: {resultData.status}. Progress: {Math.Round((double?)resultData?.progress ?? 0, 2)}%. Description: {resultData.description}");
                                    }
                                }
                                // Waits three seconds between successful polls.
                                Thread.Sleep(3000);
                            }
                        }
                    });

                    // The 30-minute timeout covers the whole upload request, not just the
                    // connection.
                    using (var httpClient = new HttpClient { Timeout = TimeSpan.FromMinutes(30) })
                    {
                        httpClient.BaseAddress = new Uri(baseUrl);

                        // Sends the checksum computed above alongside the file.
                        httpClient.DefaultRequestHeaders.Add("X-CRC32", crc32Value);

                        // These form fields go into the same multipart body as the file.
                        content.Add(new StringContent("10"), "MaxDownloads");
                        content.Add(new StringContent("7"), "DaysToExpire");

                        // The token is used as the whole header value (scheme only, no parameter),
                        // matching the polling client.
                        httpClient.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue(token);

                        // Recipients are URL-encoded into the query, so ';' becomes "%3b".
                        var postTask = httpClient.PostAsync($"/api/sendfile?email={HttpUtility.UrlEncode(tos)}", content);
                        postTask.Wait();

                        var response = postTask.Result;
                        if (!response.IsSuccessStatusCode)
                        {
                            throw new MyUserException("UploadFileWithProgressAsync Error: {0}", response.StatusCode);
                        }

                        var readTask = response.Content.ReadAsStringAsync();
                        readTask.Wait();
                        // The response body is printed unchanged as the download link.
                        var downloadUrl = readTask.Result;

                        Console.WriteLine(string.Format("Upload completed: {0}", filePath));
                        Console.WriteLine(string.Format("Download link: {0}", downloadUrl));

                        uploadTaskCompletion = true;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares a timestamped work folder, clears the old log, runs every test in a fixed order
        /// while passing one counter by reference, and optionally zips runtime logs. It then
        /// exports CSV, stitches the logs with the final count and emails the result when mail is
        /// configured and enabled.
        /// </summary>
        static void CheckIntegrity()
        {
            // A preset timestamp is kept, so the work folder name can be supplied from outside.
            // The generated format has no colons, which keeps it usable as a folder name.
            if (string.IsNullOrEmpty(GlobalVariables.g_integrity_timestamp))
            {
                GlobalVariables.g_integrity_timestamp = DateTime.Now.ToString("yyyy-MM-ddTHHmmss");
            }

            GlobalVariables.g_interity_work_folder = Path.Combine(Utilities.GetCurrentAssemblyDirectory(),
                    "INTEGRITY", GlobalVariables.g_integrity_timestamp);
            // CreateDirectory does nothing if the folder already exists, so reusing a timestamp is
            // fine.
            Directory.CreateDirectory(GlobalVariables.g_interity_work_folder);

            try
            {
                // Any failure to delete, such as a locked file, is ignored so the run goes on. A
                // missing file does not raise an error.
                File.Delete(GlobalVariables.LogPath);
            }
            catch { }

            int result_count = 0;

            // The start time is taken after setup, so folder and log preparation are not included.
            GlobalVariables.g_StartTime = DateTime.Now;

            // Each test adds to result_count by reference. The running total after the zip steps
            // is what StitchLogs receives.
            TestGenerator(ref result_count);
            TestGeneratorTimeDiff(ref result_count);
            TestGeneratorShares(ref result_count);
            TestSQLExpress(ref result_count);
            TestSQLCollation(ref result_count);
            TestSQLDatabase(ref result_count);
            TestSQLIndexes(ref result_count);
            TestPendingEvents(ref result_count);
            TestInternalEmailAddress(ref result_count);
            TestHeartbeat(ref result_count);
            TestSnapshot(ref result_count);
            TestRecycle(ref result_count);
            TestSLAStatus(ref result_count);
            TestExecutorPool(ref result_count);
            TestDynamicScheduling(ref result_count);
            TestMonitoredByDifferentGenerator(ref result_count);
            TestInvalidEngine(ref result_count);
            TestNotLicensed(ref result_count);
            TestBadSQLOfMGroup(ref result_count);
            TestInvalidRule(ref result_count);
            TestPSModule(ref result_count);
            TestRuleConsoleComment(ref result_count);
            TestComplianceRule(ref result_count);
            TestEmptyRelator(ref result_count);
            TestShortEscalation(ref result_count);
            TestNoAutoResolutionNotification(ref result_count);
            TestInaccessibleNode(ref result_count);
            TestRuleWithBadPrefix(ref result_count);
            TestUsedEmailAlerts(ref result_count);
            TestDataStoreRetentionPolicy(ref result_count);
            TestArchiveRepositoryRetentionPolicy(ref result_count);
            TestInvalidCredential(ref result_count);
            TestSkippedAndCancelledTasks(ref result_count);

            // Collection of runtime warning and error logs is skipped when runtime data is
            // excluded.
            if (!GlobalVariables.g_exclude_runtime)
            {
                ZipPrimaryWarningAndErros(ref result_count);
                ZipSecondaryWarningAndErros(ref result_count);
                ZipOffloadWarningAndErros(ref result_count);
                ZipEmailForwarderWarningAndErros(ref result_count);
                ZipSMSForwarderWarningAndErros(ref result_count);
            }

            ExportCSV();

            StitchLogs(result_count);

            // Both conditions are needed. Missing mail settings only produce ConfigureEmail's
            // warning, not an error here.
            if (PelvatraUrgentMessage.GlobalVariables.MailConfig?.IsConfigured == true
                && GlobalVariables.UseEmail)
            {
                EmailIntegrity();
            }

            Console.WriteLine("See detail in log: {0}", GlobalVariables.LogPath);
        }

        /// <summary>
        /// Copies engine identity into the alert-mail globals and resolves the alert share from the
        /// registry, falling back to a fixed share name. It then reads the mail settings and warns
        /// if email was requested but is not configured.
        /// </summary>
        static void ConfigureEmail()
        {
            PelvatraUrgentMessage.GlobalVariables.ProductName = GlobalVariables.ProductName;
            PelvatraUrgentMessage.GlobalVariables.ProductEngine = GlobalVariables.EngineName;
            PelvatraUrgentMessage.GlobalVariables.EngineIPAddress = GlobalVariables.IPAddress;
            PelvatraUrgentMessage.GlobalVariables.EngineAlias = GlobalVariables.g_EngineAlias;

            PelvatraUrgentMessage.GlobalVariables.AAM_server = GlobalVariables.EngineName;
            PelvatraUrgentMessage.GlobalVariables.AAM_server_netbios = Environment.MachineName;
            PelvatraUrgentMessage.GlobalVariables.AAM_remote = false;
            string aamHome;
            // The registry lookup is keyed by engine name and returns false when no home path is
            // found.
            if (Utilities.GetHomePathByReg("Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM", GlobalVariables.EngineName, out aamHome))
                PelvatraUrgentMessage.GlobalVariables.AAM_share = aamHome;
            else
                PelvatraUrgentMessage.GlobalVariables.AAM_share = "PelvatraAlertMechanism";

            PelvatraUrgentMessage.GlobalVariables.ReadMailConfigXml(false);

            if (PelvatraUrgentMessage.GlobalVariables.MailConfig?.IsConfigured != true
                && GlobalVariables.UseEmail)
            {
                log.Warn("*** Email Is NOT Configured. Test Result Won't Be Emailed To Administrators ***");
            }
        }

        /// <summary>
        /// A null bStart restarts the service (stop, then start), false only stops it and true only
        /// starts it. The 10-second pause after stopping gives the service time to shut down before
        /// a start. Errors are logged as warnings and not rethrown, so callers keep going.
        /// </summary>
        static void StartStopGenerator(EngineType eEngineType, string machine, string instanceName, bool? bStart = null)
        {
            string serviceName;
            string serviceDisp;
            GetServiceNameString(eEngineType, instanceName, out serviceName, out serviceDisp);

            try
            {
                if (bStart == null || bStart == false)
                {
                    log.Info("Stopping Windows service '" + serviceDisp + "' at " + machine);
                    PelvatraWin32APIHelper.ServiceInstaller.StopService(machine, serviceName, true);
                    Thread.Sleep(10000);
                    log.Info("Stopped");
                }

                if (bStart == null || bStart == true)
                {
                    log.Info("Starting Windows service '" + serviceDisp + "' at " + machine);
                    PelvatraWin32APIHelper.ServiceInstaller.StartService(machine, serviceName, true, 30);
                    log.Info("Started");
                }
            }
            catch (Exception exp)
            {
                log.WarnFormat("(Warning) {0}. Please restart manually", exp.ExceptionSimpleToString());
            }
        }

        /// <summary>
        /// For each engine, the NETBIOS name is the target machine when present, otherwise the
        /// engine name. The instance is empty when the machine equals the engine name
        /// (case-insensitive) and is the engine name otherwise. So NETBIOS "SRV" with name "ALIAS"
        /// gives instance "ALIAS", while an empty NETBIOS with name "SRV" gives an empty instance.
        /// </summary>
        static void StartStopGenerators(List<OmegaMotorTable> engines, bool? bStart = null)
        {
            foreach (var engine in engines)
            {
                var mach = string.IsNullOrEmpty(engine.NETBIOS) ? engine.name : engine.NETBIOS;
                var instanceName = string.IsNullOrEmpty(mach) ? string.Empty : string.Compare(mach, engine.name, true) == 0 ? string.Empty : engine.name;
                StartStopGenerator(GlobalVariables.g_eEngineType, mach, instanceName, bStart);
            }
        }

        /// <summary>
        /// Writes the install path under the product's Software subkey in the local machine hive,
        /// creating keys as needed. With an alias set, the value name becomes "HOME_PATH@" plus the
        /// uppercased alias, e.g. "east" gives "HOME_PATH@EAST". Any exception is logged as fatal
        /// and the method returns false.
        /// </summary>
        static bool UpdateHomePathRegHive(string regHiveKey, string InstallPath)
        {
            try
            {
                using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
                {
                    // Opened writable because values are set below.
                    var key = localKey.OpenSubKey("Software\\Pelvatra", true);
                    if (key == null)
                    {
                        key = localKey.CreateSubKey("Software\\Pelvatra");
                    }

                    var subKey = key.OpenSubKey(regHiveKey, true);
                    if (subKey == null)
                    {
                        subKey = key.CreateSubKey(regHiveKey);
                    }

                    if (string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                    {
                        subKey.SetValue("HOME_PATH", InstallPath);
                    }
                    else
                    {
                        subKey.SetValue("HOME_PATH@" + GlobalVariables.g_EngineAlias.ToUpper(), InstallPath);
                    }
                }

                return true;
            }
            catch (Exception exp)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Same key layout as UpdateHomePathRegHive, but opened in the remote machine's local
        /// machine hive. It writes the server and database names. It returns false after logging if
        /// the remote registry cannot be reached or written.
        /// </summary>
        static bool UpdateSQLRegHive(string machine, string regHiveKey, SQLDbCfgInfo cfg)
        {
            try
            {
                using (var localKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, machine))
                {
                    var key = localKey.OpenSubKey("Software\\Pelvatra", true);
                    if (key == null)
                    {
                        key = localKey.CreateSubKey("Software\\Pelvatra");
                    }

                    var subKey = key.OpenSubKey(regHiveKey, true);
                    if (subKey == null)
                    {
                        subKey = key.CreateSubKey(regHiveKey);
                    }

                    subKey.SetValue("SQL_SERVER", cfg.SqlServer);
                    subKey.SetValue("SQL_DATABASE", cfg.SqlDatabase);
                    // With a logon, the password is stored through the encrypt/decrypt helper,
                    // with the logon passed as its first argument. Without a logon, both values
                    // are removed, and passing false means a missing value does not throw.
                    if (!string.IsNullOrEmpty(cfg.SqlLogon))
                    {
                        subKey.SetValue("SQL_LOGON", cfg.SqlLogon);
                        subKey.SetValue("SQL_PASSWORD", Utilities.EncryptOrDecryptPassword(cfg.SqlLogon, cfg.SqlPassword, true));
                    }
                    else
                    {
                        subKey.DeleteValue("SQL_LOGON", false);
                        subKey.DeleteValue("SQL_PASSWORD", false);
                    }

                    // Only the base key is covered by the using block, so these two subkeys are
                    // disposed explicitly.
                    subKey.Dispose();
                    key.Dispose();
                }

                return true;
            }
            catch (Exception exp)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Accepts the two placeholder names case-insensitively. A pooled secondary name is valid
        /// only if its cluster suffix exists in the daughters table, e.g. "{Pooled Secondary
        /// Generator}:C1" checks cluster "C1". Any other name is looked up in the motors, daughters
        /// and agents tables in that order, and the first match returns true.
        /// </summary>
        static bool ValidateEngine(string name)
        {
            if (string.Compare(name, "{Dynamic}", true) == 0)
                return true;

            if (string.Compare(name, "{Pooled Primary Generator}", true) == 0)
                return true;

            // Unlike the comparisons above, this prefix check is case-sensitive.
            if (name.StartsWith("{Pooled Secondary Generator}:"))
            {
                var cluster = name.Substring("{Pooled Secondary Generator}:".Length);
                using (var dbContext = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext(null))
                {
                    return dbContext.omegadaughters.Any(m => m.cluster == cluster);
                }
            }
            else
            {
                using (var dbContext = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext(null))
                {
                    if (dbContext.omegamotors.Any(m => m.name == name))
                        return true;
                }
                using (var dbContext = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext(null))
                {
                    if (dbContext.omegadaughters.Any(m => m.name == name))
                        return true;
                }
                using (var dbContext = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext(null))
                {
                    if (dbContext.omegaagents.Any(m => m.name == name))
                        return true;
                }
                return false;
            }
        }
    }
}
