using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Appender;
using PelvatraCommon;
using TalvaNo;


namespace ArgentSentinel
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns true once any listed substring occurs in s; an empty or null s and a null list
        /// both give false, and so does an empty list. With bIgnoreCase set, "Disk Error" matches
        /// "error".
        /// </summary>
        public static bool ContainsAny(this string s, System.Collections.Generic.List<string> substrings, bool bIgnoreCase = false)
        {
            if (string.IsNullOrEmpty(s) || substrings == null)
            {
                return false;
            }
            return substrings.Any(substring => s.IndexOf(substring, bIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0);
        }
    }
    internal class Log4NetWrapper : Log4NetWrapperBase
    {
        protected override string GetLogFilePath()
        {
            // The entry assembly's path gives both the folder and the file name, so
            // C:\App\Tool.exe logs to C:\App\LOGS\Tool_Log.txt.
            var fileName = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location) +
                           "_Log.txt";
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\LOGS\" + fileName;
        }

        public override string GetProductName()
        {
            // Reads the product attribute of the assembly holding this class, not that of the
            // entry assembly used for the log path.
            return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(),
                typeof(AssemblyProductAttribute), false)).Product;
        }

        public override string GetProductVersion()
        {
            return string.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion);
        }
    }
}
