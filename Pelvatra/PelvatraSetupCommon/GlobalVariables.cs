using System.Collections.Generic;
using PelvatraCommon;

namespace PelvatraSetupCommon
{
    /// <summary>
    /// Setup state shared by the setup helpers. CalneNia.GlobalVariables derives from it, so both
    /// names reach the same fields.
    /// </summary>
    public class GlobalVariables
    {
        public static DisplayMessage g_fnDisplayMessage = null;
        public static ShowProgress g_fnShowProgress = null;
        public static ShowErrorMessage g_fnShowErrorMessage = null;

        public static string g_InputPath = null;
        public static string g_OmegaInstallPath = null;
        public static string g_EngineAlias = string.Empty;

        public static MySQLType g_SqlType = MySQLType.SQLITE;
        public static string g_SqlServer = null;
        public static string g_SqlDatabase = null;
        public static SQLMILogonOption? g_SMILogonOption = null;
        public static string g_SqlLogon = null;
        public static string g_SqlPassword = null;
        public static bool g_TrustServerCertificate = false;
        public static bool g_Encrypt = false;
        public static string g_ConnectionStringExtra = null;

        public static bool g_EmailLog = false;
        public static bool g_EnablePelvatraFreeMonitoring = true;
        public static string g_LicenseCompany = null;

        /// <summary>
        /// Filled by IP2Location.DetermineLocationProc when the location service answers.
        /// </summary>
        public static string g_IP2LocationUrl = null;
        public static bool g_GeoLocationDetermined = false;
        public static string g_Computer_City = null;
        public static string g_Computer_Region = null;
        public static string g_Computer_Country = null;
        public static double g_Computer_Latitude = 0;
        public static double g_Computer_Longitude = 0;

        /// <summary>
        /// Folders the uninstall could not delete, removed again by PostUninstall.
        /// </summary>
        public static List<string> g_PostUninstallFolders = new List<string>();
    }
}
