/*
 * Holds shared helpers and state for the setup class, plus constants and a file description type.
 * The static logger is tied to the declaring type. Progress for prepared SQL tables goes to an
 * optional callback. JSON content is read from a file beside the assembly when one exists,
 * otherwise from an embedded resource. A DLL path list and a separator string are kept as static
 * fields.
 */
using PelvatraAtlas_DATA.Models;
using PelvatraCommon;
using RalriTor;
using PelvatraGSO_DATA;
using PelvatraGSO_DATA.Models;
using PelvatraGSOHelper;
using PelvatraOmegaCommon;
using PelvatraOmegaCore;
using PelvatraOmegaRTInfo;
using PelvatraOmega_DATA.Models;
using PelvatraPrerequisiteTest;
using PelvatraPrerequisiteXml;
using PelvatraSetupCommon;
using PelvatraWin32APIHelper;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using PelvatraAtlas_DAL;
using PelvatraGSO_DAL;
using PelvatraOmega_DAL;
using PelvatraAtlas_DATA;
using PelvatraOmega_DATA;
using PelvatraSIEM_DATA;
using PelvatraSIEM_DAL;
using AAM_DATA;
using AAM_DAL;
using CAL_DAL;
using CAL_DATA;
using AOF_DAL;
using AOF_DATA;
using AAMCommon;
using System.Management.Automation;
using System.Diagnostics.Eventing.Reader;
using PelvatraOmegaDataLink;
#pragma warning disable CS0162

namespace CalneNia
{
	public static partial class OmegaSetupCore
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Does nothing when no progress callback is registered; otherwise it passes percent
		/// through unchanged, with the table's FullSqlTable as the format argument.
		/// </summary>
		private static void LogSqlTableCreated(RalriTor.PrepareSqlTables table, int percent)
		{
            if (GlobalVariables.g_fnShowProgress != null)
                GlobalVariables.g_fnShowProgress(percent, "Prepared SQL table: {0}", new object[] { table.FullSqlTable });
            
        }
        /// <summary>
        /// For section "Cfg" and json "a.json" this tries &lt;assembly dir&gt;\Cfg\a.json first,
        /// then the resource "CalneNia.JSON.Cfg.a.json". If neither exists, the resource stream is
        /// null and the StreamReader constructor throws. The caller owns the returned reader and
        /// must dispose it.
        /// </summary>
        private static System.IO.StreamReader GetJsonStreamReader(string section, string json)
		{
			string jsonPath = PelvatraCommon.Utilities.GetCurrentAssemblyDirectory() + string.Format("\\{0}\\{1}", section, json);
			if (System.IO.File.Exists(jsonPath))
			{
				return System.IO.File.OpenText(jsonPath);
			}
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			string resourceName = string.Format("CalneNia.JSON.{0}.{1}", section, json);
			return new System.IO.StreamReader(assembly.GetManifestResourceStream(resourceName));
		}

		/// <summary>
		/// The concatenation yields the relative path "OMEGA\Microsoft.SqlServer.Types.dll".
		/// </summary>
		private static string[] GacDlls = new[]
		{
			string.Concat(@"OMEGA" + "\\", "Microsoft.SqlServer.Types.dll"),
		};

        private static string LogSeparator = "*******************************************************************************************";
    }

    internal static partial class Constants
    {
	    /// <summary>
	    /// Backslash and forward slash, so both separator styles are trimmed alike.
	    /// </summary>
	    public static char[] charsToTrim = {'\\', '/'};

	    public static int minDiskSpaceMB = 100;

	    public static int PauseAfterServiceStopped = 10000;
    }

    public class FileStampInfo
	{
		public string name       { get; set; }
		public System.DateTime modify_time_utc { get; set; }
		public long length { get; set; }
		public string checksum { get; set; }
		/// <summary>
		/// The list is created with each instance, so folders starts empty rather than null.
		/// </summary>
		public List<string> folders { get; set; } = new System.Collections.Generic.List<string>();
	}
}
