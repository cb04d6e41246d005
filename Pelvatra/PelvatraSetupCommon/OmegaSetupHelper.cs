using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using log4net;
using Microsoft.Win32;
using PelvatraCommon;

namespace PelvatraSetupCommon
{
    public static class OmegaSetupHelper
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The files of a product in the input folder (inputPath\product, e.g. OMEGA, AAM, AOF or
        /// OTHERS), as paths relative to that folder.
        /// </summary>
        public static List<string> GetCommonFiles(string inputPath, string product)
        {
            string folder = Path.Combine(inputPath, product);
            if (!Directory.Exists(folder))
                throw new MyUserException("Missing installation folder: {0}", folder);

            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(m => Path.GetRelativePath(folder, m)).ToList();
        }

        /// <summary>
        /// Copies the files into destPath, each from the product's input folder or else from the
        /// input folder itself (SLA.txt, msvcr100.dll). Files IsFileNotToCopy names are kept.
        /// </summary>
        public static void CopyProductFiles(string product, string destPath, List<string> files, string installedVersion)
        {
            foreach (string file in files)
            {
                if (IsFileNotToCopy(file, destPath, installedVersion))
                {
                    log.InfoFormat("Kept existing file: {0}", Path.Combine(destPath, file));
                    continue;
                }

                string source = Path.Combine(GlobalVariables.g_InputPath, product, file);
                if (!File.Exists(source))
                    source = Path.Combine(GlobalVariables.g_InputPath, file);

                string dest = Path.Combine(destPath, file);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dest)));
                File.Copy(source, dest, true);
            }
            GlobalVariables.g_fnShowProgress?.Invoke(40, "Copied {0} files to '{1}'", files.Count, destPath);
        }

        /// <summary>
        /// On an upgrade (installedVersion set) the configuration files already in destPath are
        /// kept, so their settings survive.
        /// </summary>
        public static bool IsFileNotToCopy(string fileName, string destPath, string installedVersion)
        {
            if (string.IsNullOrEmpty(installedVersion))
                return false;

            bool bConfig = fileName.EndsWith(".config", StringComparison.OrdinalIgnoreCase) ||
                string.Compare(Path.GetFileName(fileName), "appsettings.json", true) == 0;
            return bConfig && File.Exists(Path.Combine(destPath, fileName));
        }

        /// <summary>
        /// Deletes the files of a folder, and with bSubFolders its subfolders. A missing folder is
        /// left alone.
        /// </summary>
        public static void ClearDirectory(string path, bool bSubFolders)
        {
            if (!Directory.Exists(path))
                return;

            foreach (string file in Directory.GetFiles(path))
                File.Delete(file);

            if (bSubFolders)
            {
                foreach (string folder in Directory.GetDirectories(path))
                    Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Loads the SQL settings an installed product keeps under HKLM\regKey into the global
        /// settings. False when they cannot be read.
        /// </summary>
        public static bool GetSqlSettings(string regKey, string installPath)
        {
            SQLType sqlType = SQLType.Native;
            SQLMILogonOption? logonOption = null;
            if (!Utilities.GetSqlSettingsByReg(regKey, ref sqlType, ref GlobalVariables.g_SqlServer, ref GlobalVariables.g_SqlDatabase, ref logonOption,
                ref GlobalVariables.g_SqlLogon, ref GlobalVariables.g_SqlPassword, ref GlobalVariables.g_TrustServerCertificate, ref GlobalVariables.g_Encrypt,
                ref GlobalVariables.g_ConnectionStringExtra, Environment.MachineName))
            {
                log.ErrorFormat("Could not read SQL settings of {0} from HKLM\\{1}", installPath, regKey);
                return false;
            }

            GlobalVariables.g_SMILogonOption = logonOption;
            if (sqlType == SQLType.SQLSERVER)
                GlobalVariables.g_SqlType = logonOption == null ? MySQLType.MsSQLServer : MySQLType.SQLAZURE;
            else
                GlobalVariables.g_SqlType = (GlobalVariables.g_SqlDatabase ?? string.Empty).EndsWith(".sdf", StringComparison.OrdinalIgnoreCase) ? MySQLType.SqlServerCompact : MySQLType.SQLITE;
            return true;
        }

        /// <summary>
        /// Writes (or with bRemove removes) the registry entries of a product under
        /// HKLM\Software\Pelvatra\regHiveKey: HOME_PATH (HOME_PATH@ALIAS for an engine alias)
        /// and, unless bNoSqlValues, the SQL settings. The key goes when its last HOME_PATH does.
        /// </summary>
        public static bool ConfigureProducts(string installPath, string regHiveKey, bool bRemove, bool bNoSqlValues)
        {
            string homePathName = string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) ? "HOME_PATH" : "HOME_PATH@" + GlobalVariables.g_EngineAlias.ToUpper();
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
                using (RegistryKey pKey = baseKey.CreateSubKey("Software\\Pelvatra"))
                {
                    if (bRemove)
                    {
                        bool bRemoveKey;
                        using (RegistryKey key = pKey.OpenSubKey(regHiveKey, true))
                        {
                            if (key == null)
                                return true;
                            key.DeleteValue(homePathName, false);
                            bRemoveKey = !key.GetValueNames().Any(m => m.StartsWith("HOME_PATH"));
                        }
                        if (bRemoveKey)
                            pKey.DeleteSubKeyTree(regHiveKey, false);
                        return true;
                    }

                    using (RegistryKey key = pKey.CreateSubKey(regHiveKey))
                    {
                        key.SetValue(homePathName, installPath);
                        if (!bNoSqlValues)
                        {
                            bool bSqlServer = GlobalVariables.g_SqlType == MySQLType.MsSQLServer || GlobalVariables.g_SqlType == MySQLType.SQLAZURE;
                            key.SetValue("SQL_SERVER", bSqlServer ? GlobalVariables.g_SqlServer : string.Empty);
                            key.SetValue("SQL_DATABASE", GlobalVariables.g_SqlDatabase ?? string.Empty);
                            key.SetValue("SQL_LOGON_OPTION", GlobalVariables.g_SMILogonOption?.ToString() ?? string.Empty);
                            key.SetValue("SQL_LOGON", GlobalVariables.g_SqlLogon ?? string.Empty);
                            key.SetValue("SQL_PASSWORD", Utilities.EncryptOrDecryptPassword(GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, true) ?? string.Empty);
                            key.SetValue("TRUST_SERVER_CERTIFICATE", GlobalVariables.g_TrustServerCertificate.ToString());
                            key.SetValue("ENCRYPT", GlobalVariables.g_Encrypt.ToString());
                            key.SetValue("SQL_EXTRA", GlobalVariables.g_ConnectionStringExtra ?? string.Empty);
                        }
                    }
                }
                log.InfoFormat("Configured registry entries of {0} (HKLM\\Software\\Pelvatra\\{1})", installPath, regHiveKey);
                return true;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Could not configure registry entries HKLM\\Software\\Pelvatra\\{0}: {1}", regHiveKey, ex.ExceptionSimpleToString());
                return false;
            }
        }

        /// <summary>
        /// Whether the account (DOMAIN\user or user@domain; null for the user running setup) is a
        /// local administrator. False when that cannot be determined.
        /// </summary>
        public static bool TestAdministrator(string account)
        {
            try
            {
                WindowsIdentity identity;
                if (string.IsNullOrEmpty(account))
                    identity = WindowsIdentity.GetCurrent();
                else
                {
                    string[] parts = account.Split('\\');
                    identity = new WindowsIdentity(parts.Length == 2 ? parts[1] + "@" + parts[0] : account);
                }
                using (identity)
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception ex)
            {
                log.DebugFormat("Could not test administrator rights of {0}: {1}", account ?? Environment.UserName, ex.ExceptionSimpleToString());
                return false;
            }
        }
    }
}
