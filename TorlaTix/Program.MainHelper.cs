/*
 * Runs one command-line job. MainHelper splits the arguments into a switch dictionary and a list
 * of /property values, and picks the job from the first job switch. It then configures logging,
 * tests local administrator rights on Windows, finds the engine alias and loads the engine
 * settings before reading the job's own switches. The job methods take no parameters and read
 * their inputs from GlobalVariables, so each global must be set before its job is called.
 * GetSwitch, GetNumberSwitch and GetListSwitch read the dictionary, and the Parse methods fill
 * further globals. A user error is a MyUserException, and it or any other exception makes the
 * result 1.
 */
using AAM_DAL;
using AOF_DAL;
using CAL_DAL;
using PelvatraAtlas_DAL;
using PelvatraCommon;
using PelvatraGSO_DAL;
using PelvatraOmega_DAL;
using PelvatraOmegaCommon;
using PelvatraSIEM_DAL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// Job switches and the option each selects. INTERACTIVE (no argument at all) and WIPE
        /// (/wipe outside /cmdbx) have no usage line.
        /// </summary>
        static readonly Dictionary<string, CLIOption> s_jobSwitches = new Dictionary<string, CLIOption>
        {
            { "administrator", CLIOption.RESET_ADMIN },
            { "service", CLIOption.SERVICE_ACCOUNT },
            { "certificate", CLIOption.CERTIFICATE },
            { "firewall", CLIOption.FIREWALL },
            { "cluster", CLIOption.CLUSTER_NAME },
            { "change_generator_mode", CLIOption.ENGINE_MODE },
            { "change_generator", CLIOption.FIX_GENERATOR },
            { "change_sql_database", CLIOption.FIX_SQL },
            { "move_path", CLIOption.MOVE_PATH },
            { "relator", CLIOption.RELATOR },
            { "cmdbx", CLIOption.CMDBX },
            { "purge", CLIOption.PURGE },
            { "change_node_type", CLIOption.CHANGE_NODE_TYPE },
            { "task", CLIOption.TASK },
            { "ownership", CLIOption.OWNERSHIP },
            { "wia", CLIOption.WIA },
            { "resource_limit", CLIOption.RESOURCE },
            { "cpu_limit", CLIOption.CPU },
            { "pelvatra_free_monitoring", CLIOption.PELVATRA_FREE_MONITORING },
            { "fix_logon_logoff_sql_index", CLIOption.FIX_LOGON_LOGOFF_INDEX },
            { "patch", CLIOption.PATCH },
            { "integrity", CLIOption.INTEGRITY },
            { "send", CLIOption.SEND_FILE }
        };

        /// <summary>
        /// Parses /name[:value] switches (name case-insensitive, value after the first ':'), loads
        /// the engine's settings and databases, then runs the selected job. Returns 0 on success,
        /// 1 on a user error or failure.
        /// </summary>
        static int MainHelper(string[] args)
        {
            // The result starts at failure. Only the assignment after the job switch sets 0, so
            // every early return and every caught exception yields 1.
            int result = 1;
            try
            {
                // The start time is recorded before any parsing, so it covers loading the settings
                // as well as the job.
                GlobalVariables.g_StartTime = DateTime.Now;

                // Maps each lower-cased switch name to its value. A repeated switch keeps its last
                // value because the indexer overwrites the earlier one.
                Dictionary<string, string> switches = new Dictionary<string, string>();
                List<string> properties = new List<string>();
                foreach (string arg in args)
                {
                    // Only the first ':' splits the argument, so '/file:C:\a.txt' gives the name
                    // 'file' and the value 'C:\a.txt'. An argument with no ':' gets a null value,
                    // and '/name:' gets an empty one.
                    int i = arg.IndexOf(':');
                    // Every leading '/' is removed and the name is lower-cased, so '/Relator' and
                    // 'relator' both give 'relator'. Arguments without a slash are recorded as
                    // switches too.
                    string name = (i < 0 ? arg : arg.Substring(0, i)).TrimStart('/').ToLower();
                    string value = i < 0 ? null : arg.Substring(i + 1);

                    // /property may repeat, one key:value pair each time.
                    if (name == "property")
                        properties.Add(value);
                    else
                        switches[name] = value;

                    // Only an argument that starts with '/' can pick the job, and only the first
                    // such job switch does. Later job switches stay in the dictionary as plain
                    // switches, e.g. '/relator /purge' selects RELATOR.
                    if (GlobalVariables.g_option == CLIOption.NONE && arg.StartsWith("/") && s_jobSwitches.ContainsKey(name))
                        GlobalVariables.g_option = s_jobSwitches[name];
                }

                // This is checked before logging and settings are loaded, so /help or /? prints
                // the usage and returns 0 whatever else is given.
                if (switches.ContainsKey("help") || switches.ContainsKey("?"))
                {
                    ShowUsage();
                    return 0;
                }

                if (GlobalVariables.g_option == CLIOption.NONE)
                {
                    // No arguments at all start the interactive mode. 'wipe' is looked up by name,
                    // so it is accepted with or without a slash when no job switch is present.
                    // Anything else prints the usage and returns 1.
                    if (args.Length == 0)
                        GlobalVariables.g_option = CLIOption.INTERACTIVE;
                    else if (switches.ContainsKey("wipe"))
                        GlobalVariables.g_option = CLIOption.WIPE;
                    else
                    {
                        ShowUsage();
                        return result;
                    }
                }

                // Logging is set up only after the job is known. The MyUserException handler uses
                // bLogConfigured to choose between the log and, when it is false, the console.
                bLogConfigured = ConfigureLogger();

                if (OperatingSystem.IsWindows())
                    TestLocalAdministrator();

                DetermineEngineAlias();

                // This sets g_eEngineType, which the /integrity case checks, and initializes the
                // database libraries before any job's switches are read.
                LoadEngineSettings();

                switch (GlobalVariables.g_option)
                {
                    // These four jobs run without /pelvatra_password. Every other job stores it in
                    // g_test_password and calls TestPelvatraPassword before its own switches are
                    // read.
                    case CLIOption.INTEGRITY:
                    case CLIOption.SEND_FILE:
                    case CLIOption.INTERACTIVE:
                    case CLIOption.WIPE:
                        break;
                    default:
                        GlobalVariables.g_test_password = GetSwitch(switches, "pelvatra_password");
                        TestPelvatraPassword();
                        break;
                }

                switch (GlobalVariables.g_option)
                {
                    case CLIOption.RESET_ADMIN:
                        // A missing /account, or one given without ':', becomes an empty string
                        // instead of null.
                        GlobalVariables.g_account = GetSwitch(switches, "account") ?? string.Empty;
                        ResetAdmin();
                        break;

                    case CLIOption.SERVICE_ACCOUNT:
                        GlobalVariables.g_account = GetSwitch(switches, "account") ?? string.Empty;
                        GlobalVariables.g_password = GetSwitch(switches, "password") ?? string.Empty;
                        SetServiceAccount();
                        break;

                    case CLIOption.CERTIFICATE:
                        GlobalVariables.g_wia_thumbprint = GetSwitch(switches, "thumbprint");
                        // The thumbprint is stored and the job then ends as a user error, so the
                        // result stays 1. The firewall, purge, change_node_type, task, wia,
                        // resource_limit, cpu_limit and pelvatra_free_monitoring cases below end
                        // the same way, after their switches are read.
                        throw new MyUserException("Operation is not part of this build: {0}", "/certificate");

                    case CLIOption.FIREWALL:
                        GlobalVariables.g_allowed_ip = GetSwitch(switches, "allowed_ip");
                        VerifyIPAddress(GlobalVariables.g_allowed_ip);
                        throw new MyUserException("Operation is not part of this build: {0}", "/firewall");

                    case CLIOption.CLUSTER_NAME:
                        GlobalVariables.g_value = GetSwitch(switches, "name") ?? string.Empty;
                        SetClusterName();
                        break;

                    case CLIOption.ENGINE_MODE:
                        // The modes are tested in the order normal, suspend, trial, so '/normal
                        // /trial' gives NormalMode. With none of them the job stops before
                        // SetEngineMode.
                        if (switches.ContainsKey("normal"))
                            GlobalVariables.g_EngineMode = SystemWorkingMode.NormalMode;
                        else if (switches.ContainsKey("suspend"))
                            GlobalVariables.g_EngineMode = SystemWorkingMode.SuspendedMode;
                        else if (switches.ContainsKey("trial"))
                            GlobalVariables.g_EngineMode = SystemWorkingMode.TrialMode;
                        else
                            throw new MyUserException("Missing argument: [/normal | /suspend | /trial]");
                        // /email is read only after a mode switch has been found. A missing /email
                        // gives an empty string.
                        GlobalVariables.g_additional_email = GetSwitch(switches, "email") ?? string.Empty;
                        SetEngineMode();
                        break;

                    case CLIOption.FIX_GENERATOR:
                        GlobalVariables.g_old_value = GetSwitch(switches, "old") ?? string.Empty;
                        GlobalVariables.g_new_value = GetSwitch(switches, "new") ?? string.Empty;
                        FixGenerator();
                        break;

                    case CLIOption.FIX_SQL:
                        GlobalVariables.g_new_sql_server = GetSwitch(switches, "server") ?? string.Empty;
                        GlobalVariables.g_new_sql_database = GetSwitch(switches, "database") ?? string.Empty;
                        GlobalVariables.g_account = GetSwitch(switches, "logon") ?? string.Empty;
                        GlobalVariables.g_password = GetSwitch(switches, "password") ?? string.Empty;
                        // These are presence flags where only the name counts, so '/encrypt:false'
                        // still sets g_Encrypt to true.
                        GlobalVariables.g_TrustServerCertificate = switches.ContainsKey("trust_server_certificate");
                        GlobalVariables.g_Encrypt = switches.ContainsKey("encrypt");
                        MoveSQLDatabase();
                        break;

                    case CLIOption.MOVE_PATH:
                        GlobalVariables.g_value = GetSwitch(switches, "path") ?? string.Empty;
                        MoveInstallPath();
                        break;

                    case CLIOption.RELATOR:
                        ParseRelatorSwitches(switches);
                        SetRelators();
                        break;

                    case CLIOption.CMDBX:
                        string operation = ParseCmdbxSwitches(switches, properties);
                        // Only two operations run here: SYNC with a CSV path taken from /csv or
                        // /output, and REDUNDANT. SYNC given only /bku, and every other operation,
                        // ends in a user error that names the operation, e.g. '/cmdbx /delete'.
                        if (GlobalVariables.g_CMDBX_operation == CMDBX_Operation.SYNC && !string.IsNullOrEmpty(GlobalVariables.g_csv))
                            ImportCsv();
                        else if (GlobalVariables.g_CMDBX_operation == CMDBX_Operation.REDUNDANT)
                            HandleRedundant();
                        else
                            throw new MyUserException("Operation is not part of this build: {0}", "/cmdbx " + operation);
                        break;

                    case CLIOption.PURGE:
                        // /compliance wins over /performance. With neither, g_PurgeDB and g_value
                        // keep their prior values.
                        if (switches.ContainsKey("compliance"))
                        {
                            GlobalVariables.g_PurgeDB = Purge_DB.COMPLIANCE;
                            GlobalVariables.g_value = GetSwitch(switches, "repository") ?? string.Empty;
                        }
                        else if (switches.ContainsKey("performance"))
                        {
                            GlobalVariables.g_PurgeDB = Purge_DB.PERFORMANCE;
                            GlobalVariables.g_value = GetSwitch(switches, "datastore") ?? string.Empty;
                        }
                        // A non-numeric /batch stops with an invalid-value error before the build
                        // message. An absent /batch keeps the current g_PurgeBatchSize.
                        GlobalVariables.g_PurgeBatchSize = GetNumberSwitch(switches, "batch") ?? GlobalVariables.g_PurgeBatchSize;
                        throw new MyUserException("Operation is not part of this build: {0}", "/purge");

                    case CLIOption.CHANGE_NODE_TYPE:
                        ParseNodes(switches);
                        // The first of the five names present, in list order, becomes the subtype
                        // upper-cased, e.g. '/aix' gives 'AIX'. If none is present the subtype is
                        // null.
                        GlobalVariables.g_node_subtype = new string[] { "linux", "aix", "hp-ux", "sunos", "sco" }.FirstOrDefault(m => switches.ContainsKey(m))?.ToUpper();
                        // /ipaddress wins. Otherwise /unix or any subtype selects UNIX, and with
                        // neither g_node_type is left as it was.
                        if (switches.ContainsKey("ipaddress"))
                            GlobalVariables.g_node_type = NODE_TYPES.IPADDRESS;
                        else if (switches.ContainsKey("unix") || GlobalVariables.g_node_subtype != null)
                            GlobalVariables.g_node_type = NODE_TYPES.UNIX;
                        throw new MyUserException("Operation is not part of this build: {0}", "/change_node_type");

                    case CLIOption.TASK:
                        GlobalVariables.g_csv = GetSwitch(switches, "csv");
                        GlobalVariables.g_bIncludeAllTasks = switches.ContainsKey("include_all");
                        throw new MyUserException("Operation is not part of this build: {0}", "/task");

                    case CLIOption.OWNERSHIP:
                        GlobalVariables.g_ownership_reset = switches.ContainsKey("reset");
                        GlobalVariables.g_old_value = GetSwitch(switches, "owner") ?? string.Empty;
                        GlobalVariables.g_new_value = GetSwitch(switches, "new") ?? string.Empty;
                        // The value is taken from /value, else from /name, else it is empty.
                        GlobalVariables.g_value = GetSwitch(switches, "value") ?? GetSwitch(switches, "name") ?? string.Empty;
                        GlobalVariables.g_csv = GetSwitch(switches, "csv");
                        // /simulate only clears the merge flag. Without it the flag keeps its
                        // current value.
                        if (switches.ContainsKey("simulate"))
                            GlobalVariables.g_CMDBX_Redundant_Merge = false;
                        // /reset wins. Without it, an empty /new lists the owners, and a given
                        // /new transfers records from /owner to it.
                        if (GlobalVariables.g_ownership_reset)
                            FixRecordOwner();
                        else if (string.IsNullOrEmpty(GlobalVariables.g_new_value))
                            ListRecordOwner();
                        else
                            XferRecordOwner();
                        break;

                    case CLIOption.WIA:
                        // /enable wins over /disable. With neither, g_enable_value is unchanged.
                        if (switches.ContainsKey("enable"))
                            GlobalVariables.g_enable_value = true;
                        else if (switches.ContainsKey("disable"))
                            GlobalVariables.g_enable_value = false;
                        // Each port goes through GetNumberSwitch, so '/https:abc' stops the job
                        // with an invalid-value error, while an absent port stays null.
                        GlobalVariables.g_wia_https = GetNumberSwitch(switches, "https");
                        GlobalVariables.g_wia_http = GetNumberSwitch(switches, "http");
                        GlobalVariables.g_wia_thumbprint = GetSwitch(switches, "thumbprint");
                        GlobalVariables.g_allowed_ip = GetSwitch(switches, "allowed_ip");
                        if (GlobalVariables.g_allowed_ip != null)
                            VerifyIPAddress(GlobalVariables.g_allowed_ip);
                        GlobalVariables.g_wia_backend = GetSwitch(switches, "backend");
                        throw new MyUserException("Operation is not part of this build: {0}", "/wia");

                    case CLIOption.RESOURCE:
                        GlobalVariables.g_reset_limit = switches.ContainsKey("default");
                        throw new MyUserException("Operation is not part of this build: {0}", "/resource_limit");

                    case CLIOption.CPU:
                        GlobalVariables.g_System_Cpu_Limit = GetNumberSwitch(switches, "total");
                        GlobalVariables.g_Process_Cpu_Limit = GetNumberSwitch(switches, "process");
                        throw new MyUserException("Operation is not part of this build: {0}", "/cpu_limit");

                    case CLIOption.PELVATRA_FREE_MONITORING:
                        if (switches.ContainsKey("enable"))
                            GlobalVariables.g_enable_value = true;
                        else if (switches.ContainsKey("disable"))
                            GlobalVariables.g_enable_value = false;
                        throw new MyUserException("Operation is not part of this build: {0}", "/pelvatra_free_monitoring");

                    case CLIOption.FIX_LOGON_LOGOFF_INDEX:
                        // A failed test returns 1 directly and skips the success assignment. A
                        // passing test counts as success.
                        if (!TestLogonLogoffIndex())
                            return result;
                        break;

                    case CLIOption.PATCH:
                        // GetListSwitch returns null for an absent or empty /file, which is the
                        // missing-argument case. '/file:,;' yields an empty array and passes this
                        // check.
                        GlobalVariables.g_Patches = GetListSwitch(switches, "file")?.ToList();
                        if (GlobalVariables.g_Patches == null)
                            throw new MyUserException("Missing argument: /file");
                        UpdatePatchExceptions(GetOmegaHomePath());
                        break;

                    case CLIOption.INTEGRITY:
                        GlobalVariables.g_include_test_relator = switches.ContainsKey("all");
                        // '/email' with no value leaves g_additional_email empty and sets
                        // g_email_default to true. '/email:x' sets it to false, and no /email
                        // leaves both as they were.
                        if (switches.ContainsKey("email"))
                        {
                            GlobalVariables.g_additional_email = GetSwitch(switches, "email") ?? string.Empty;
                            GlobalVariables.g_email_default = string.IsNullOrEmpty(GlobalVariables.g_additional_email);
                        }
                        if (switches.ContainsKey("email_to_pelvatra"))
                            GlobalVariables.g_no_cli_email = false;
                        GlobalVariables.g_exclude_runtime = switches.ContainsKey("exclude_runtime_data");
                        // g_eEngineType comes from LoadEngineSettings, so a Secondary or Offload
                        // machine is refused only after all integrity switches are parsed.
                        if (GlobalVariables.g_eEngineType != EngineType.Primary)
                            throw new MyUserException("Machine '{0}' is NOT a Primary Generator", GlobalVariables.EngineName);
                        ConfigureEmail();
                        CheckIntegrity();
                        break;

                    case CLIOption.SEND_FILE:
                        GlobalVariables.g_SendFrom = GetSwitch(switches, "from");
                        // /from and /file are both required and are checked in that order.
                        if (string.IsNullOrEmpty(GlobalVariables.g_SendFrom))
                            throw new MyUserException("Missing argument: /from");
                        GlobalVariables.g_additional_email = GetSwitch(switches, "email") ?? string.Empty;
                        GlobalVariables.g_Patches = GetListSwitch(switches, "file")?.ToList();
                        if (GlobalVariables.g_Patches == null)
                            throw new MyUserException("Missing argument: /file");
                        UploadFile();
                        break;

                    case CLIOption.INTERACTIVE:
                        Interactive();
                        break;

                    case CLIOption.WIPE:
                        WipeSystem();
                        break;
                }

                // This is reached only when the selected job returned without throwing.
                result = 0;
            }
            catch (MyUserException ex)
            {
                // A user error prints only its message, without a stack trace.
                if (bLogConfigured)
                    log.Error(ex.Message);
                else
                    Console.WriteLine(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is logged as fatal with its full text and stack trace, and
                // the result stays 1.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return result;
        }

        static string GetSwitch(Dictionary<string, string> switches, string name)
        {
            // Returns null both when the switch is absent and when it was given without ':', so
            // callers test flags with ContainsKey instead.
            string value;
            return switches.TryGetValue(name, out value) ? value : null;
        }

        static int? GetNumberSwitch(Dictionary<string, string> switches, string name)
        {
            string value = GetSwitch(switches, name);
            if (value == null)
                return null;
            int number;
            // int.TryParse applies no range, so '/batch:500' gives 500 and '/batch:-5' gives -5.
            // '/batch:abc' or an empty value stops with a user error.
            if (!int.TryParse(value, out number))
                throw new MyUserException("Invalid value in argument: /{0}:{1}", name, value);
            return number;
        }

        /// <summary>
        /// A list value is split on ',' and ';' and trimmed; empty entries are dropped.
        /// </summary>
        static string[] GetListSwitch(Dictionary<string, string> switches, string name)
        {
            string value = GetSwitch(switches, name);
            if (string.IsNullOrEmpty(value))
                return null;
            // For example, 'a.txt; b.txt,,c.txt' gives ['a.txt', 'b.txt', 'c.txt'].
            return Array.ConvertAll(value.Split(new char[] { ',', ';' }), (p) => p.Trim()).Where(m => m.Length > 0).ToArray();
        }

        static void ParseNodes(Dictionary<string, string> switches)
        {
            // Both the raw /nodes text and its split list are kept. A missing /nodes leaves both
            // null.
            GlobalVariables.g_nodes_arg = GetSwitch(switches, "nodes");
            GlobalVariables.g_nodes = GetListSwitch(switches, "nodes");
        }

        static void ParseRelatorSwitches(Dictionary<string, string> switches)
        {
            GlobalVariables.g_value = GetSwitch(switches, "name") ?? string.Empty;
            GlobalVariables.g_use_relator_folder = switches.ContainsKey("folder");
            GlobalVariables.g_csv = GetSwitch(switches, "csv");
            GlobalVariables.g_remove_test_mode = switches.ContainsKey("remove_test_mode");
            if (switches.ContainsKey("simulate"))
                GlobalVariables.g_CMDBX_Redundant_Merge = false;
            // The backups of /bku are handed to PelvatraOmegaBKU.exe one by one (g_nodes).
            GlobalVariables.g_nodes = GetListSwitch(switches, "bku");

            // The chain tests the switches in a fixed order and the first one present wins, e.g.
            // '/test_mode /show' gives TESTMODE. With none present, g_relator_operation keeps its
            // prior value.
            if (switches.ContainsKey("production"))
                GlobalVariables.g_relator_operation = RELATOR_OPER.PRODUCTION;
            else if (switches.ContainsKey("test_mode"))
                GlobalVariables.g_relator_operation = RELATOR_OPER.TESTMODE;
            else if (switches.ContainsKey("suspend"))
            {
                GlobalVariables.g_relator_operation = RELATOR_OPER.SUSPEND;
                // '/suspend:30' sets 30 minutes. A bare '/suspend' keeps the current
                // g_iSuspendMinutes.
                GlobalVariables.g_iSuspendMinutes = GetNumberSwitch(switches, "suspend") ?? GlobalVariables.g_iSuspendMinutes;
            }
            else if (switches.ContainsKey("reactivate"))
                GlobalVariables.g_relator_operation = RELATOR_OPER.REACTIVATE;
            else if (switches.ContainsKey("pool_dynamic"))
                GlobalVariables.g_relator_operation = RELATOR_OPER.POOL_DYNAMIC;
            else if (switches.ContainsKey("schedule_dynamic"))
                GlobalVariables.g_relator_operation = RELATOR_OPER.SCHEDULE_DYNAMIC;
            else if (switches.ContainsKey("restore_engine"))
                GlobalVariables.g_relator_operation = RELATOR_OPER.RESTORE_ENGINE;
            else if (switches.ContainsKey("cross_check"))
                GlobalVariables.g_relator_operation = RELATOR_OPER.CROSS_CHECK;
            else if (switches.ContainsKey("cross_check_and_sync"))
                GlobalVariables.g_relator_operation = RELATOR_OPER.CROSS_CHECK_AND_SYNC;
            else if (switches.ContainsKey("not_test_offline_node"))
                GlobalVariables.g_relator_operation = RELATOR_OPER.NOT_TEST_INACCESSIBLE;
            else if (switches.ContainsKey("show"))
            {
                GlobalVariables.g_relator_operation = RELATOR_OPER.LIST;
                // Only 'production' or 'test_mode', in any case, set the filter. Any other value,
                // or none, leaves g_relator_list_production as it was.
                string show = GetSwitch(switches, "show")?.ToLower();
                if (show == "production")
                    GlobalVariables.g_relator_list_production = true;
                else if (show == "test_mode")
                    GlobalVariables.g_relator_list_production = false;
            }
            else if (switches.ContainsKey("assign"))
            {
                GlobalVariables.g_relator_operation = RELATOR_OPER.ASSIGN_ENGINE;
                // Each entry is mgroup~generator; the generator must be known to this pool.
                foreach (string assign in GetListSwitch(switches, "assign") ?? new string[0])
                {
                    // Each entry is split at its first '~', so 'GroupA~GEN1' gives the key
                    // 'GroupA' and the engine 'GEN1'. An entry with no '~' or a leading one is
                    // rejected.
                    int i = assign.IndexOf('~');
                    if (i <= 0)
                        throw new MyUserException("Invalid value in argument: /assign:{0}", assign);
                    string engine = assign.Substring(i + 1).Trim();
                    if (!ValidateEngine(engine))
                        throw new MyUserException("Invalid Generator name: {0}", engine);
                    // A repeated group keeps the last engine given.
                    GlobalVariables.g_AssignEngines[assign.Substring(0, i).Trim()] = engine;
                }
            }

            // These four operations need /bku. The check runs after the operation has been chosen.
            switch (GlobalVariables.g_relator_operation)
            {
                case RELATOR_OPER.RESTORE_ENGINE:
                case RELATOR_OPER.CROSS_CHECK:
                case RELATOR_OPER.CROSS_CHECK_AND_SYNC:
                case RELATOR_OPER.LIST:
                    if (GlobalVariables.g_nodes == null)
                        throw new MyUserException("Missing argument: /bku");
                    break;
            }
        }

        /// <summary>
        /// Sets g_CMDBX_operation and the globals of its sub-switches; returns the operation switch.
        /// </summary>
        static string ParseCmdbxSwitches(Dictionary<string, string> switches, List<string> properties)
        {
            // Unlike the relator job, g_nodes here is the /nodes list and the backups go to
            // g_bkus.
            ParseNodes(switches);
            GlobalVariables.g_toolsets = GetListSwitch(switches, "toolset");
            // /csv takes priority over /output.
            GlobalVariables.g_csv = GetSwitch(switches, "csv") ?? GetSwitch(switches, "output");
            GlobalVariables.g_bkus = GetListSwitch(switches, "bku");
            GlobalVariables.g_wipe_cmdbx = switches.ContainsKey("wipe");
            GlobalVariables.g_save_to_group = GetSwitch(switches, "group") ?? GlobalVariables.g_save_to_group;
            GlobalVariables.g_bRemoveFromMGroup = switches.ContainsKey("remove");
            GlobalVariables.g_CMDBX_Redundant_Include_IP = switches.ContainsKey("include_ip");
            // /redundant without /nodes searches Windows machines unless /unix is given.
            if (switches.ContainsKey("unix"))
                GlobalVariables.g_node_type = NODE_TYPES.UNIX;
            // /merge wins over /simulate. With neither, the merge flag keeps its current value.
            if (switches.ContainsKey("merge"))
                GlobalVariables.g_CMDBX_Redundant_Merge = true;
            else if (switches.ContainsKey("simulate"))
                GlobalVariables.g_CMDBX_Redundant_Merge = false;
            foreach (string property in properties)
            {
                // Each /property value is key:value split at its first ':', e.g.
                // '/property:Owner:ops' stores 'ops' under 'Owner'. A /property without a value
                // arrives as null and is rejected like a missing key, and a repeated key keeps its
                // last value.
                int i = property == null ? -1 : property.IndexOf(':');
                if (i <= 0)
                    throw new MyUserException("Invalid value in argument: /property:{0}", property);
                GlobalVariables.g_dictPropValue[property.Substring(0, i)] = property.Substring(i + 1);
            }

            Dictionary<string, CMDBX_Operation> operations = new Dictionary<string, CMDBX_Operation>
            {
                { "delete", CMDBX_Operation.DELETE },
                { "unlicense", CMDBX_Operation.UNLICENSE },
                { "license", CMDBX_Operation.LICENSE },
                { "suspend", CMDBX_Operation.SUSPEND },
                { "reactivate", CMDBX_Operation.REACTIVATE },
                { "list_suspend", CMDBX_Operation.LIST_SUSPEND },
                { "sync", CMDBX_Operation.SYNC },
                { "update", CMDBX_Operation.UPDATE },
                { "mgroup", CMDBX_Operation.MGROUP },
                { "redundant", CMDBX_Operation.REDUNDANT }
            };
            // Picks the first operation switch found while enumerating the dictionary's keys. With
            // none, the job stops with the list of choices.
            string operation = operations.Keys.FirstOrDefault(m => switches.ContainsKey(m));
            if (operation == null)
                throw new MyUserException("Missing argument: [/delete | /unlicense | /license | /suspend | /reactivate | /list_suspend | /sync | /update | /mgroup | /redundant]");
            GlobalVariables.g_CMDBX_operation = operations[operation];

            // The operation switch /suspend also carries the minutes, e.g. '/suspend:60'.
            if (GlobalVariables.g_CMDBX_operation == CMDBX_Operation.SUSPEND)
                GlobalVariables.g_iSuspendMinutes = GetNumberSwitch(switches, "suspend") ?? GlobalVariables.g_iSuspendMinutes;
            // SYNC needs /csv, /output or /bku.
            if (GlobalVariables.g_CMDBX_operation == CMDBX_Operation.SYNC && GlobalVariables.g_csv == null && GlobalVariables.g_bkus == null)
                throw new MyUserException("Missing argument: [/csv | /bku]");
            // The operation is returned with its slash so the caller's error message can name it.
            return "/" + operation;
        }

        /// <summary>
        /// Engine type from PelvatraOmegaSvc.exe.config ("type": none or mother = Primary), SQL
        /// settings from the registry where setup keeps them, and without those the Lite SQLite
        /// files of the engine home; then every database library is initialized.
        /// </summary>
        static void LoadEngineSettings()
        {
            // A missing 'type' setting reads as null and, like any unlisted value, falls to
            // Primary. ToUpper makes the match case-insensitive.
            GlobalVariables.g_configuration = GetOmegaSvcConfiguration();
            switch (GlobalVariables.g_configuration.AppSettings.Settings["type"]?.Value?.ToUpper())
            {
                case "SECONDARY":
                    GlobalVariables.g_eEngineType = EngineType.Secondary;
                    break;
                case "AGENT":
                    // An agent (Offload Generator) has no database of its own.
                    GlobalVariables.g_eEngineType = EngineType.Offload;
                    // Returns before any database library is initialized.
                    return;
                default:
                    GlobalVariables.g_eEngineType = EngineType.Primary;
                    break;
            }

            // A Secondary reads its SQL settings from the same key with '@DAUGHTER' appended.
            string regKey = @"Software\Pelvatra\PELVATRA_OMEGA";
            if (GlobalVariables.g_eEngineType == EngineType.Secondary)
                regKey += "@DAUGHTER";

            SQLDbCfgInfo cfg = GlobalVariables.g_SQLDbCfgInfo;
            SQLType sqlType = SQLType.Native;
            // These locals keep their defaults wherever the registry read does not set them.
            string server = null, database = null, logon = null, password = null, extra = null;
            SQLMILogonOption? logonOption = null;
            bool trust = false, encrypt = false;
            // SQL Server is used only when the registry read succeeds and yields SQLSERVER.
            // Otherwise the Lite files below are used, even if other values were read.
            if (Utilities.GetSqlSettingsByReg(regKey, ref sqlType, ref server, ref database, ref logonOption, ref logon, ref password, ref trust, ref encrypt, ref extra, Environment.MachineName)
                && sqlType == SQLType.SQLSERVER)
            {
                cfg.SqlType = sqlType;
                cfg.SqlServer = server;
                cfg.SqlDatabase = database;
                cfg.LogonOption = logonOption;
                cfg.SqlLogon = logon;
                cfg.SqlPassword = password;
                cfg.TrustServerCertificate = trust;
                cfg.Encrypt = encrypt;
                log.Info(Utilities.PairValues("SQL Database", string.Format("{0} ({1})", cfg.SqlDatabase, cfg.SqlServer)));

                string logonOptionText = cfg.LogonOption.HasValue ? Utilities.GetEnumDescription(cfg.LogonOption.Value) : null;
                // One SQL Server JSON and the registry's extra connection text are shared by all
                // seven database libraries.
                string sqlServerJson = PelvatraOmega_COPIA.GetSqlServerJson(cfg.SqlServer, cfg.SqlDatabase, logonOptionText, cfg.SqlLogon, cfg.SqlPassword, cfg.TrustServerCertificate, cfg.Encrypt, null);
                PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SqlServer, sqlServerJson, extra);
                PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DBType.SqlServer, sqlServerJson, extra);
                PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.MsSQLServer, sqlServerJson, extra);
                AAM_COPIA.Initialize(AAM_DBType.MsSQLServer, sqlServerJson, extra);
                PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.MsSQLServer, sqlServerJson, extra);
                CAL_COPIA.Initialize(CAL_DBType.MsSQLServer, sqlServerJson, extra);
                AOF_COPIA.Initialize(AOF_DBType.SQLSERVER, sqlServerJson, extra);
                // Returns here, so the Lite setup below is skipped.
                return;
            }

            // Lite: the SQLite files of the engine home; AAM.db also holds GSO, Atlas and CAL.
            string home = GetOmegaHomePath();
            // In Lite mode cfg.SqlDatabase holds a file path rather than a database name.
            cfg.SqlType = SQLType.Native;
            cfg.SqlDatabase = Path.Combine(home, "PelvatraOmega.db");
            log.Info(Utilities.PairValues("SQL Database", cfg.SqlDatabase));

            // GSO, AAM, Atlas and CAL all get the AAM.db settings, while PelvatraOmega,
            // PelvatraSIEM and AOF each get their own file. No extra connection text is passed.
            string aamJson = AAM_COPIA.GetSqliteJson(Path.Combine(home, "AAM.db"));
            PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.Sqlite, PelvatraOmega_COPIA.GetSqliteJson(cfg.SqlDatabase), null);
            PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DBType.Sqlite, PelvatraSIEM_COPIA.GetSqliteJson(Path.Combine(home, "PelvatraSIEMComplete.db")), null);
            PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, aamJson, null);
            AAM_COPIA.Initialize(AAM_DBType.SQLite, aamJson, null);
            PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, aamJson, null);
            CAL_COPIA.Initialize(CAL_DBType.SQLite, aamJson, null);
            AOF_COPIA.Initialize(AOF_DBType.SQLITE, AOF_COPIA.GetSqliteJson(Path.Combine(home, "AOF.db")), null);
        }
    }
}
