/*
 * Holds the tool's process-wide settings as public static fields. Other code writes them, mostly
 * from command-line options, and reads them later. Nothing here locks, so values written on one
 * thread are read as plain statics. Read-only properties recompute values from those fields on
 * each access: the engine name and share names follow g_EngineAlias, the log paths follow
 * g_interity_work_folder, and UseEmail combines the three email fields. TestGMSA checks a
 * Domain\Account name against the machine's domain and then asks PowerShell's
 * Test-ADServiceAccount whether that account qualifies.
 */
using PelvatraOmegaCommon;
using System;
using System.Collections.Generic;
using System.Configuration;
using PelvatraCommon;
using System.Reflection;
using System.IO;
using System.Net;
using PelvatraSIEM_DAL;
using Microsoft.Win32;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using PelvatraWin32APIHelper;


namespace TorlaTix
{
	static class GlobalVariables
	{
		public static DateTime g_StartTime;

		public static CLIOption g_option = CLIOption.NONE;
		public static SystemWorkingMode g_EngineMode = SystemWorkingMode.NormalMode;
		public static string g_account = string.Empty;
		public static string g_password = string.Empty;

		public static string g_value = string.Empty;
		public static string g_old_value = string.Empty;
		public static string g_new_value = string.Empty;
		public static string g_new_sql_server = string.Empty;
		public static string g_new_sql_database = string.Empty;
		public static bool g_TrustServerCertificate = false;
		public static bool g_Encrypt = false;

		public static string g_additional_email = string.Empty;
		public static bool g_email_default = false;
		public static bool g_no_cli_email = true;

		public static bool g_exclude_runtime = false;

		public static RELATOR_OPER g_relator_operation = RELATOR_OPER.NONE;

		/// <summary>
		/// Nullable flag: null is a third state besides an explicit true or false.
		/// </summary>
		public static bool? g_relator_list_production = null;
		public static bool g_remove_test_mode = false;


		public static int g_iSuspendMinutes = 1440;
		/// <summary>
		/// Created empty at startup, so readers can add to it or enumerate it without a null check.
		/// </summary>
		public static Dictionary<string, string> g_AssignEngines = new Dictionary<string, string>();

		public static CMDBX_Operation g_CMDBX_operation = CMDBX_Operation.NONE;
		public static bool? g_CMDBX_Redundant_Merge = null;
		public static bool g_CMDBX_Redundant_Include_IP = false;
		public static List<RedundantItem> g_RedundantItems = new List<RedundantItem>(); 

		public static string[] g_toolsets = null;
		public static string[] g_nodes = null;
		public static string g_nodes_arg = null;
		public static NODE_TYPES g_node_type = NODE_TYPES.WINDOWS;
		public static string g_node_subtype = null;


		public static string[] g_bkus = null;

		public static Purge_DB g_PurgeDB = Purge_DB.NONE;
		public static int g_PurgeBatchSize = 3000;

		public static string g_csv = null;
		
		public static string g_save_to_group = "First Network Group";

		public static Dictionary<string, string> g_dictPropValue = new Dictionary<string, string>();
		public static bool g_wipe_cmdbx = false;

		/// <summary>
		/// Nullable flag: null stays distinct from an explicit true or false.
		/// </summary>
		public static bool? g_enable_value = null;

		/// <summary>
		/// Nullable ports: null means no value was set, which is distinct from any number.
		/// </summary>
		public static int? g_wia_https = null;
		public static int? g_wia_http = null;
		public static string g_wia_thumbprint = null;

		public static bool g_ownership_reset = false;
		public static bool g_reset_limit = false;

		public static EngineType g_eEngineType = EngineType.DEPRECATED;
		public static string g_EngineAlias = string.Empty;

		/// <summary>
		/// Each of the two SQL configuration holders starts as its own new instance, so neither is
		/// null before it is filled.
		/// </summary>
		public static SQLDbCfgInfo g_SQLDbCfgInfo = new SQLDbCfgInfo();

		public static SQLDbCfgInfo g_Shared_SQLDbCfgInfo = new SQLDbCfgInfo();


		public static bool g_bSqlLog = false;

		
		public static Configuration g_configuration = null;

		public static string g_test_password = null;

		public static int? g_iSlowMinutes = null;

		public static int? g_System_Cpu_Limit = null;
		public static int? g_Process_Cpu_Limit = null;

		/// <summary>
		/// Starts as null, unlike the other lists here. UpdatePatchExceptions reads it, so it has
		/// to be assigned before that method runs.
		/// </summary>
		public static List<string> g_Patches = null;

		public static string g_allowed_ip = null;

		public static string g_wia_backend = null;
		public static string g_SendFrom = null;

		public static bool g_bRemoveFromMGroup = false;

		public static string GetAAMHomeDir()
		{
			// Passes EngineName as the last argument, so the resolved home path follows
			// g_EngineAlias when it is set and the machine name otherwise.
			return Utilities.GetProductHomePath(Environment.MachineName, "PelvatraAlertMechanism", "Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM", EngineName);
		}

		public static string GetAOFHomeDir()
		{
			return Utilities.GetProductHomePath(Environment.MachineName, "PelvatraForecaster", "Software\\Pelvatra\\PELVATRA_OMEGA_FORECASTER", EngineName);
		}

		public static string EngineName
		{
			get
			{
				// With g_EngineAlias empty or null, the local machine name is returned. With an
				// alias such as "ENG2" set, "ENG2" is returned instead.
				if (string.IsNullOrEmpty(g_EngineAlias)) return System.Environment.MachineName;
				else return g_EngineAlias;
			}
		}

		/// <summary>
		/// Validates a group managed service account in three steps: it resolves the machine's
		/// NetBIOS domain, splits acct on backslashes, and requires the first part to equal that
		/// domain exactly, case included. The outer catch also catches the MyUserException
		/// instances thrown inside, so every failure reaches the caller as one "Failed to test GMSA
		/// accounts" exception with the inner message in parentheses.
		/// </summary>
		public static void TestGMSA(string acct)
		{
			try
			{
				string domainName;
				try
				{
					domainName = NetUtil.GetMachineNetBiosDomain();
				}
				catch (Exception)
				{
					throw new MyUserException("Could not determine machine associated domain");
				}

				string[] values = acct.Split('\\');
				// Only the first two parts are used. In "CORP\svc\x" the "x" is ignored.
				if (values.Length < 2) throw new MyUserException("GMSA account must be in format of Domain\\Account");

				if (values[0] != domainName) throw new MyUserException("Domain in account '{0}' does not match machine associated domain '{1}'", values[0], domainName);

				string userName = values[1];

				using (Runspace rs = RunspaceFactory.CreateRunspace())
				{
					rs.Open();
					Pipeline pipeline = rs.CreatePipeline();
					Command command = new Command("Test-ADServiceAccount");
					command.Parameters.Add("Identity", userName);
					pipeline.Commands.Add(command);
					// Runs Test-ADServiceAccount with the account name only, without its domain.
					// The method returns as soon as any output object prints as "true" in any
					// letter case. Otherwise it throws once the output runs out.
					foreach (PSObject ps in pipeline.Invoke())
					{
						if (ps.ToString().ToLower() == "true")
						{
							//match found
							return;
						}
					}
					throw new MyUserException("Account '{0}' is not a GMSA account", acct);
				}
			}
			catch (Exception ex)
			{
				throw new MyUserException("Failed to test GMSA accounts ({0})", ex.ExceptionSimpleToString());
			}
		}

		/// <summary>
		/// Without a work folder, the log goes to a relative LOGS folder named after the entry
		/// assembly; for example, Tool.exe gives LOGS\Tool_Log.txt. With a work folder set, a fixed
		/// integrity-check log name inside that folder is used.
		/// </summary>
		public static string LogPath { get { return string.IsNullOrEmpty(g_interity_work_folder) ? Path.Combine("LOGS", Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location) + "_Log.txt") : Path.Combine(g_interity_work_folder, "PelvatraOmega_Integrity_Check_Log.txt"); } }
		/// <summary>
		/// Returns null when no work folder is set, so callers must handle a missing issues log.
		/// </summary>
		public static string ImportantLogPath { get { return string.IsNullOrEmpty(g_interity_work_folder) ? null : Path.Combine(g_interity_work_folder, "Issues.txt"); } }
		/// <summary>
		/// Unlike the two paths above, this has no fallback: g_interity_work_folder must be set,
		/// because Path.Combine throws on null.
		/// </summary>
		public static string IntegrityCSVPath { get { return Path.Combine(g_interity_work_folder, "Integrity_Check_Issues.csv"); } }

		/// <summary>
		/// With the defaults (g_no_cli_email true, g_email_default false, g_additional_email empty)
		/// this is false. Setting any one of the three the other way makes it true.
		/// </summary>
		public static bool UseEmail { get { return !g_no_cli_email || g_email_default || !string.IsNullOrEmpty(g_additional_email); } }

		public static string OmegaShare
		{
			get
			{
				// Without an alias the plain default share name is returned. With an alias, the
				// name is resolved through Utilities.GetMotorShare for that alias on this machine.
				// The two shares below follow the same rule.
				return string.IsNullOrEmpty(g_EngineAlias) ? "PelvatraOmega" : Utilities.GetMotorShare(g_EngineAlias, Environment.MachineName, "PelvatraOmega");
			}
		}
		public static string AAMShare
		{
			get
			{
				return string.IsNullOrEmpty(g_EngineAlias) ? "PelvatraAlertMechanism" : Utilities.GetMotorShare(g_EngineAlias, Environment.MachineName, "PelvatraAlertMechanism");
			}
		}

		public static string AOFShare
		{
			get
			{
				return string.IsNullOrEmpty(g_EngineAlias) ? "PelvatraForecaster" : Utilities.GetMotorShare(g_EngineAlias, Environment.MachineName, "PelvatraForecaster");
			}
		}

		public static string IPAddress { get { return PelvatraCommon.Utilities.GetLocalIPAddress(); } }


		public static string ProductName
		{
			get
			{
				// Reads the product attribute from the executing assembly, while ProductVersion
				// reads the entry assembly. The two can differ when this code runs inside another
				// host.
				return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product;
			}
		}

		public static string ProductVersion
		{
			get
			{
				return System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
			}
		}

		public static string ProductDisplayVersion
		{
			get
			{
				return "2.2A-2507-A";
			}
		}

		public static bool g_bIncludeAllTasks = false;

		public static string g_interity_work_folder = null;
		public static string g_integrity_timestamp = null;
		public static string g_integrity_testgroup = null;
		public static List<IntegrityEntity> g_integrity_entities = new List<IntegrityEntity>();

		public static string g_InteractiveLogPath = null;

		public static bool g_include_test_relator = false;

		public static bool g_use_relator_folder = false;
	}
}
