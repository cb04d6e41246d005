/*
 * Carries the install's product selection, install path and prerequisite checks, plus the cleanup
 * after an uninstall, all reading and writing the shared GlobalVariables. VerifySelectComponent
 * turns the chosen product into g_bDo* flags and service types, which TestBasicPrerequisites then
 * uses to decide which folders it expects. ConfigureInstallPath reads g_EngineAlias, so the alias
 * must be known before it runs, and the paths it stores feed the database getters. The SQL Server
 * checks share one connection string built from the inherited SQL settings. PostUninstall works
 * through and then empties g_PostUninstallFolders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using AAMCommon;
using AOFCommon;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelvatraCommon;
using PelvatraOmegaCommon;
using PelvatraSetupCommon;
using PelvatraWin32APIHelper;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// Turns the product chosen for an install into the g_bDo* flags and service types. With
        /// no product named, the flags SelectProduct set stand.
        /// </summary>
        public static bool VerifySelectComponent(int operation, int product, ref string err)
        {
            // The three main-product indexes only set g_bDoOmega and leave g_eOmegaServiceType
            // untouched. Flags are only ever set here, so any that were set before this call stay
            // set.
            switch (product)
            {
                case ComponentIndex.OMEGA:
                case ComponentIndex.OMEGA_GENERATOR:
                case ComponentIndex.OMEGA_AGENT:
                    GlobalVariables.g_bDoOmega = true;
                    break;
                case ComponentIndex.AAM:
                case ComponentIndex.AAM_SECONDARY:
                case ComponentIndex.AAM_AGENT:
                    GlobalVariables.g_bDoAAM = true;
                    // AAM maps to StandaloneAAMService, AAM_SECONDARY to AlertSender and AAM_AGENT
                    // to AlertListener. GetAAMServiceName gives the last two their own names and
                    // the standalone type the plain base name.
                    GlobalVariables.g_eAAMServiceType = product == ComponentIndex.AAM ? AAMServiceType.StandaloneAAMService :
                        product == ComponentIndex.AAM_SECONDARY ? AAMServiceType.AlertSender : AAMServiceType.AlertListener;
                    break;
                case ComponentIndex.AOF:
                    GlobalVariables.g_bDoAOF = true;
                    GlobalVariables.g_eAOFServiceType = AOFServiceType.StandaloneAOFService;
                    break;
            }

            // An index that matches no case changes nothing. The call then passes only if some
            // flag was already set, and otherwise fails with the list of product names.
            if (!GlobalVariables.g_bDoOmega && !GlobalVariables.g_bDoAAM && !GlobalVariables.g_bDoAOF)
            {
                err = string.Format("Nothing to install. Use /product: with one of: {0}", string.Join(", ", GlobalVariables.g_InstallComponents));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pelvatra in the root of the system drive, e.g. C:\Pelvatra.
        /// </summary>
        public static string GetDefaultInstallPath()
        {
            // The root of the system folder, C:\ from C:\Windows\system32, gives C:\Pelvatra. If
            // the root were null, the result would be the relative path Pelvatra.
            return Path.Combine(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System)) ?? string.Empty, "Pelvatra");
        }

        /// <summary>
        /// Places the products under the install path (OMEGA, AAM and AOF, with @alias for an engine
        /// alias) and checks that its drive has Constants.minDiskSpaceMB free.
        /// </summary>
        public static bool ConfigureInstallPath(string path, ref string err)
        {
            // Trailing characters from Constants.charsToTrim are cut before the path is stored and
            // combined.
            path = path.TrimEnd(Constants.charsToTrim);
            // With alias B the main folder is OMEGA@B under the install path; without an alias it
            // is plain OMEGA. The AAM and AOF folders are then derived from that folder and the
            // alias.
            string suffix = string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) ? string.Empty : "@" + GlobalVariables.g_EngineAlias;
            GlobalVariables.g_InstallPath = path;
            GlobalVariables.g_OmegaInstallPath = Path.Combine(path, "OMEGA" + suffix);
            GlobalVariables.g_AAMInstallPath = OmegaDefaults.GetDefaultAAMInstallPath(GlobalVariables.g_EngineAlias, GlobalVariables.g_OmegaInstallPath);
            GlobalVariables.g_AOFInstallPath = OmegaDefaults.GetDefaultAOFInstallPath(GlobalVariables.g_EngineAlias, GlobalVariables.g_OmegaInstallPath);

            try
            {
                // The paths are stored before this check, so they stay set even when it fails.
                // GetFullPath resolves a relative path against the current folder. DriveInfo
                // accepts only a drive root, so a network share path lands in the catch as
                // invalid.
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
                // Integer division rounds down, so 1,610,612,736 free bytes give 1536 MB.
                long freeMB = drive.AvailableFreeSpace / (1024 * 1024);
                if (freeMB < Constants.minDiskSpaceMB)
                {
                    err = string.Format("Drive {0} has {1:n0} MB free. At least {2:n0} MB are required", drive.Name, freeMB, Constants.minDiskSpaceMB);
                    return false;
                }
            }
            catch (Exception ex)
            {
                err = string.Format("Invalid install path '{0}' ({1})", path, ex.ExceptionSimpleToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// A 64-bit system, and the folders of the chosen products in the input folder.
        /// </summary>
        public static bool TestBasicPrerequisites(ref string message)
        {
            if (!Environment.Is64BitOperatingSystem)
            {
                message = string.Format("{0} requires a 64-bit operating system", GlobalVariables.ProductName);
                return false;
            }

            List<string> folders = new List<string>();
            if (GlobalVariables.g_bDoOmega)
                folders.AddRange(new[] { "OMEGA", "OTHERS" });
            // A Primary main engine also needs the AAM and AOF folders even when those products
            // were not chosen themselves. OTHERS is needed only with the main product.
            if (GlobalVariables.g_bDoAAM || (GlobalVariables.g_bDoOmega && GlobalVariables.g_eOmegaServiceType == EngineType.Primary))
                folders.Add("AAM");
            if (GlobalVariables.g_bDoAOF || (GlobalVariables.g_bDoOmega && GlobalVariables.g_eOmegaServiceType == EngineType.Primary))
                folders.Add("AOF");

            // Folders are looked for under InputPath, and every missing one is reported together
            // in a single message.
            List<string> missing = folders.Where(m => !Directory.Exists(Path.Combine(GlobalVariables.InputPath, m))).ToList();
            if (missing.Count > 0)
            {
                message = string.Format("Missing installation folder(s) in {0}: {1}", GlobalVariables.InputPath, string.Join(", ", missing));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Throws MyUserException when the SQL Server database uses a case-sensitive collation.
        /// </summary>
        public static void TestSqlCollation()
        {
            string collation;
            // The collation read back is used only for the log line below.
            Utilities.TestSQLCollation(GetSqlServerConnectionString(), out collation);
            log.InfoFormat("SQL Database '{0}' collation: {1}", GlobalVariables.g_SqlDatabase, collation);
        }

        /// <summary>
        /// Whether the SQL Server database already holds a Pelvatra Omega license.
        /// </summary>
        public static bool TestSqlDatabaseUsed()
        {
            // The license table's presence in the dbo schema is taken as the sign that the
            // database is already in use; it is looked up in INFORMATION_SCHEMA.TABLES.
            return RalriTor.PrepareSqlTables.CheckTableExist(SQLType.SQLSERVER, GetSqlServerConnectionString(), GlobalVariables.GetDBSchema(), "VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH");
        }

        /// <summary>
        /// The SQL Server must be reachable and of a supported version.
        /// </summary>
        public static bool TestSqlPrerequisites(ref string message)
        {
            string version;
            bool bValid;
            // A false return from GetSqlVersion means no connection was made. A true return with
            // bValid false means the server's version is not supported.
            if (!SQLServerDBUsage.GetSqlVersion(GetSqlServerConnectionString(), out version, out bValid))
            {
                message = string.Format("Could not connect to SQL Server '{0}'", GlobalVariables.g_SqlServer);
                return false;
            }
            if (!bValid)
            {
                message = string.Format("SQL Server {0} is not supported. SQL Server 2008 R2 or later is required", version);
                return false;
            }
            log.InfoFormat("Discovered SQL Server {0}", version);
            return true;
        }

        private static string GetSqlServerConnectionString()
        {
            string connectionString = Utilities.MakeConnectionString(SQLType.SQLSERVER, GlobalVariables.g_SqlServer, GlobalVariables.g_SqlDatabase, GlobalVariables.g_SMILogonOption,
                GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt);
            // Extra settings are appended after a semicolon, so Connect Timeout=30 becomes the
            // tail ;Connect Timeout=30 of the string.
            return string.IsNullOrEmpty(GlobalVariables.g_ConnectionStringExtra) ? connectionString : connectionString + ";" + GlobalVariables.g_ConnectionStringExtra;
        }

        /// <summary>
        /// Whether the SQL Server Compact 4.0 runtime is installed.
        /// </summary>
        public static bool TestSqlCEV40Installed()
        {
            try
            {
                // Only the key's presence counts. Any failure to read the registry, such as denied
                // access, is logged and treated as not installed.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server Compact Edition\v4.0"))
                    return key != null;
            }
            catch (Exception ex)
            {
                log.DebugFormat("Could not look for SQL Server Compact 4.0: {0}", ex.ExceptionSimpleToString());
                return false;
            }
        }

        /// <summary>
        /// Deletes the folders the uninstall could not. One still held open is left to a command
        /// that removes it once setup has ended.
        /// </summary>
        public static void PostUninstall()
        {
            // Distinct drops exact duplicates only. A path repeated with different case is tried
            // again, found already gone and logged as deleted.
            foreach (string folder in GlobalVariables.g_PostUninstallFolders.Distinct())
            {
                try
                {
                    if (Directory.Exists(folder))
                        Directory.Delete(folder, true);
                    log.InfoFormat("Deleted folder '{0}'", folder);
                }
                catch (Exception ex)
                {
                    log.DebugFormat("Could not delete directory: {0} ({1})", folder, ex.ExceptionToString());
                    try
                    {
                        // A folder that is still in use is handed to a hidden cmd that waits ten
                        // seconds and then removes it with rmdir /S /Q. Setup does not wait for
                        // that process. The quotes keep paths with spaces whole.
                        ProcessStartInfo psi = new ProcessStartInfo("cmd.exe", string.Format("/C timeout /T 10 /NOBREAK > NUL & rmdir /S /Q \"{0}\"", folder))
                        {
                            UseShellExecute = false,
                            CreateNoWindow = true
                        };
                        Process.Start(psi);
                        log.InfoFormat("Folder '{0}' will be deleted after setup ends", folder);
                    }
                    catch (Exception ex2)
                    {
                        log.WarnFormat("Please delete folder '{0}' ({1})", folder, ex2.ExceptionSimpleToString());
                    }
                }
            }
            // The queue is emptied even for folders that were not deleted, so a second call does
            // not retry them.
            GlobalVariables.g_PostUninstallFolders.Clear();
        }

        /// <summary>
        /// Who a product share is granted to: read for the domain's users (the local Users without a
        /// domain), full control for the Administrators and the service account.
        /// </summary>
        private static void GetDomainUsersShareACE(out List<string> readAccounts, out List<string> fullAccounts)
        {
            string domain = null;
            try
            {
                // A failure to find the domain is only logged, and the share is then granted to
                // the local Users group instead.
                domain = NetUtil.GetMachineNetBiosDomain();
            }
            catch (Exception ex)
            {
                log.DebugFormat("Could not determine machine associated domain: {0}", ex.ExceptionSimpleToString());
            }
            readAccounts = new List<string> { string.IsNullOrEmpty(domain) ? "Users" : domain + "\\Domain Users" };
            fullAccounts = new List<string> { "Administrators" };
            // Full control goes to the service account only when a named account is used. For a
            // gMSA a trailing $ is added, so CORP\svc becomes CORP\svc$, while CORP\svc$ is kept
            // as it is.
            if (!GlobalVariables.g_bUseLocalServiceAccount && !string.IsNullOrEmpty(GlobalVariables.g_ServiceAcct))
                fullAccounts.Add(GlobalVariables.g_bUseGMSA && !GlobalVariables.g_ServiceAcct.EndsWith("$") ? GlobalVariables.g_ServiceAcct + "$" : GlobalVariables.g_ServiceAcct);
        }

        /// <summary>
        /// Uploads the setup log to the vendor's file exchange for the license contact: file is the
        /// uploaded log, link where it can be downloaded.
        /// </summary>
        private static void EmailSetupLog(out string file, out string link)
        {
            // Makes two blocking requests. The first is a login whose JSON token field becomes the
            // whole Authorization header value. The second is a multipart upload of the log, whose
            // response body is returned as the link. The log is opened with FileShare.ReadWrite so
            // it can be read while the logger still holds it open. Any failed status throws
            // MyUserException.
            file = Utilities.GetLogFilePath();
            using (HttpClient client = new HttpClient { BaseAddress = new Uri("https://send2.vendor.example"), Timeout = TimeSpan.FromMinutes(30) })
            {
                string login = JsonConvert.SerializeObject(new { From = GlobalVariables.g_LicenseEmail, To = "Support@vendor.example" });
                HttpResponseMessage response = client.PostAsync("/api/login2", new StringContent(login, System.Text.Encoding.UTF8, "application/json")).Result;
                if (!response.IsSuccessStatusCode)
                    throw new MyUserException("Login failed: {0}", response.StatusCode);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue((string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["token"]);

                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (MultipartFormDataContent content = new MultipartFormDataContent())
                {
                    content.Add(new StreamContent(fs), "file", Path.GetFileName(file));
                    response = client.PostAsync("/api/sendfile?email=" + Uri.EscapeDataString("Support@vendor.example"), content).Result;
                    if (!response.IsSuccessStatusCode)
                        throw new MyUserException("Upload failed: {0}", response.StatusCode);
                    link = response.Content.ReadAsStringAsync().Result;
                }
            }
        }
    }

    internal static partial class Constants
    {
        public enum EngineStatus
        {
            PRIMARY_GENERATOR = 1
        }
    }
}
