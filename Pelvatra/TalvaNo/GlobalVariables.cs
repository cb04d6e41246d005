/*
 * Holds process-wide settings in public static fields: two SQL database configurations, an engine
 * alias and an export path, which any caller may read or overwrite. EngineName and GetACUHomeDir
 * both depend on the alias, so it should be set before either is used. The product properties read
 * assembly metadata or return fixed text.
 */
using PelvatraCommon;
using log4net;
using System;
using System.Reflection;

namespace TalvaNo
{
    static class GlobalVariables
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static string EngineName
        {
            get
            {
                // A null or empty alias falls back to the host name, e.g. alias "" on host X
                // yields "X".
                if (string.IsNullOrEmpty(g_EngineAlias))
                    return System.Environment.MachineName;
                return g_EngineAlias;
            }
        }
        public static PelvatraCommon.SQLDbCfgInfo g_SQLDbCfgInfo = new PelvatraCommon.SQLDbCfgInfo();
        public static PelvatraCommon.SQLDbCfgInfo g_ACU_SQLDbCfgInfo = new PelvatraCommon.SQLDbCfgInfo();
        public static string g_EngineAlias = string.Empty;
        public static string g_ExportPath = string.Empty;
        public static string GetACUHomeDir()
        {
            string ACUHomeDir = string.Empty;

            // The alias selects which registry entry is read, and a failed lookup throws instead
            // of returning an empty path.
            if (!Utilities.GetHomePathByReg("Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM", g_EngineAlias, out ACUHomeDir))
                throw new MyUserException("Could not find Pelvatra Alert Mechanism home directory");
            return ACUHomeDir;
        }
        public static string ProductName
        {
            get
            {
                AssemblyProductAttribute productAttr = (AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false);

                return productAttr.Product;
            }
        }

        public static string ProductVersion
        {
            get
            {
                // Reads the entry assembly, whereas ProductName reads the executing assembly, so
                // the two can describe different assemblies.
                return Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
        }
        public static string ProductDisplayVersion
        {
            get
            {
                return "2.2A-2507-A";
            }
        }
    }
}
