/*
 * Defines the shapes of the rule definitions the web API takes: an abstract base holding the six
 * fields every kind shares, one subclass per rule kind adding that kind's own settings, and small
 * value types that some kinds nest. The types hold no logic and share no state. Unset members keep
 * their C# defaults: 0, false, or null, so nested conditions and lists are null rather than empty.
 * SDKRuleMarshalExtension.AssignOmegaRuleBaseTable copies only the base fields onto a table row
 * and never reads the subclass fields.
 */
using System.Collections.Generic;

namespace PelvatraOmegaWebApiData
{
    /// <summary>
    /// Who asks the web API for a change; the saves record it in the audit log.
    /// </summary>
    public class OmegaDbAuditUser
    {
        /// <summary>
        /// Nothing here checks either value, so both may be null or empty.
        /// </summary>
        public string user { get; set; }
        public string workstation { get; set; }
    }

    /// <summary>
    /// A rule definition as the web API takes it: the fields every rule kind shares.
    /// </summary>
    public abstract class OmegaBaselineRule
    {
        /// <summary>
        /// GetRuleByName finds a stored rule by this value alone, whatever its kind, and returns
        /// the first match or null.
        /// </summary>
        public string name { get; set; }
        public string description { get; set; }
        public string folder_path { get; set; }
        public string console_comment { get; set; }
        /// <summary>
        /// AssignOmegaRuleBaseTable copies check_occurrence and occurrence separately, so
        /// occurrence is stored even when check_occurrence is false.
        /// </summary>
        public bool check_occurrence { get; set; }
        public int occurrence { get; set; }
    }

    /// <summary>
    /// Adds two ints and two flags; timeout and retry_wait have no unit or range checked here and
    /// are 0 when unset.
    /// </summary>
    public class OmegaBaselineRuleSLA : OmegaBaselineRule
    {
        public int retry_wait { get; set; }
        public bool save_response_time { get; set; }
        public int timeout { get; set; }
        public bool use_snmp { get; set; }
    }

    /// <summary>
    /// Nests two OmegaRegCondition values, reg_1 and reg_2; each is null unless the caller sets it,
    /// so code reading them has to test for null first.
    /// </summary>
    public class OmegaBaselineRuleReg : OmegaBaselineRule
    {
        /// <summary>
        /// Like fire_individual and save_prd_only, fina is declared on each kind rather than on the
        /// base, and SLA, Down, Connect and File have none, so reading it needs the concrete type.
        /// </summary>
        public bool fina { get; set; }
        public bool logic_and { get; set; }
        public OmegaRegCondition reg_1 { get; set; }
        public OmegaRegCondition reg_2 { get; set; }
    }

    /// <summary>
    /// Holds thirteen bool flags and two ints. Nothing here ties them together, so any combination,
    /// including one with no flag set, is a valid object.
    /// </summary>
    public class OmegaBaselineRulePrinter : OmegaBaselineRule
    {
        public bool door_open { get; set; }
        public bool fina { get; set; }
        public bool include_paused_jobs { get; set; }
        public bool job_blocked { get; set; }
        public bool no_toner { get; set; }
        public bool offline { get; set; }
        public bool out_of_memory { get; set; }
        public bool out_of_paper { get; set; }
        public bool output_bin_full { get; set; }
        public bool paper_jam { get; set; }
        public bool paper_problem { get; set; }
        public bool printer_error { get; set; }
        public int queue_length { get; set; }
        public int queue_minute { get; set; }
        public bool status_not_available { get; set; }
    }

    public class OmegaBaselineRuleAS400Status : OmegaBaselineRule
    {
        /// <summary>
        /// Five text fields follow one pattern: the text, an int condition code and two match
        /// flags. The active_job group below adds a type code, and the config group adds a type
        /// code, config_is_not and config_value.
        /// </summary>
        public string abnormal_job_queue { get; set; }
        public int abnormal_job_queue_condition { get; set; }
        public bool abnormal_job_queue_match_case { get; set; }
        public bool abnormal_job_queue_match_whole_word { get; set; }
        public string active_tcp_stack { get; set; }
        public int active_tcp_stack_condition { get; set; }
        public bool active_tcp_stack_match_case { get; set; }
        public bool active_tcp_stack_match_whole_word { get; set; }
        public string job_queue { get; set; }
        public int job_queue_condition { get; set; }
        public bool job_queue_match_case { get; set; }
        public bool job_queue_match_whole_word { get; set; }
        public string output_queue { get; set; }
        public int output_queue_condition { get; set; }
        public bool output_queue_match_case { get; set; }
        public bool output_queue_match_whole_word { get; set; }
        public string subsystem { get; set; }
        public int subsystem_condition { get; set; }
        public bool subsystem_match_case { get; set; }
        public bool subsystem_match_whole_word { get; set; }
        public int active_job_condition { get; set; }
        public bool active_job_match_case { get; set; }
        public bool active_job_match_whole_word { get; set; }
        public string active_job_name { get; set; }
        public int active_job_type { get; set; }
        public string config { get; set; }
        public int config_condition { get; set; }
        public bool config_is_not { get; set; }
        public bool config_match_case { get; set; }
        public bool config_match_whole_word { get; set; }
        public int config_type { get; set; }
        public string config_value { get; set; }
        public bool fina { get; set; }
        public bool fire_individual { get; set; }
        /// <summary>
        /// job_cpu and max_job_count are ints that default to 0; nothing here sets a range for
        /// them.
        /// </summary>
        public int job_cpu { get; set; }
        public int max_job_count { get; set; }
    }

    /// <summary>
    /// counter_name and instance_name are the only text fields; instance_name carries its own
    /// condition code and match flags, as in AS400Text.
    /// </summary>
    public class OmegaBaselineRuleAS400Perf : OmegaBaselineRule
    {
        public int acceptable_operation { get; set; }
        public int approaching_limit { get; set; }
        public int at_limit { get; set; }
        public int compare { get; set; }
        public string counter_name { get; set; }
        public int exceed_limit { get; set; }
        public bool fina { get; set; }
        public bool fire_individual { get; set; }
        public int instance_condition { get; set; }
        public bool instance_match_case { get; set; }
        public bool instance_match_whole_word { get; set; }
        public string instance_name { get; set; }
        public int major_overload { get; set; }
        public int rule_option { get; set; }
        public bool save_prd_only { get; set; }
        public int scale { get; set; }
        /// <summary>
        /// value_1 and value_2 are whole numbers, so this kind cannot hold a fractional value such
        /// as 2.5.
        /// </summary>
        public int value_1 { get; set; }
        public int value_2 { get; set; }
    }

    /// <summary>
    /// port is an int with no range check and is 0 when unset; expiring is an int and expired a
    /// bool.
    /// </summary>
    public class OmegaBaselineRuleSSLCert : OmegaBaselineRule
    {
        public int SSLMode { get; set; }
        public bool expired { get; set; }
        public int expiring { get; set; }
        public bool fina { get; set; }
        public int port { get; set; }
        public string service { get; set; }
        public bool untrusted { get; set; }
    }

    /// <summary>
    /// Holds the most settings of any kind, including two nested lists and several ping_blast ints
    /// that each default to 0.
    /// </summary>
    public class OmegaBaselineRuleDown : OmegaBaselineRule
    {
        public int api_retry { get; set; }
        public int api_timeout { get; set; }
        public bool double_check { get; set; }
        public string exist_file_path { get; set; }
        public int final_method { get; set; }
        public string final_unc_path { get; set; }
        /// <summary>
        /// A single string, not a list; nothing here parses or splits it.
        /// </summary>
        public string ignore_error_codes { get; set; }
        public int option { get; set; }
        public int ping_blast_buffer_size { get; set; }
        public int ping_blast_count { get; set; }
        public int ping_blast_latency { get; set; }
        public int ping_blast_loss { get; set; }
        public int ping_blast_ttl { get; set; }
        public bool ping_first { get; set; }
        public bool query_hardware { get; set; }
        public int query_hardware_hours { get; set; }
        public bool rpc_packet_privacy { get; set; }
        public bool save_response_time { get; set; }
        public bool ssl { get; set; }
        public int tcp_port { get; set; }
        public bool use_snmp { get; set; }
        /// <summary>
        /// tcp_scripts and cascaded_logic have no initializer, so each is null rather than empty
        /// when the caller leaves it out; iterate them only after a null test.
        /// </summary>
        public List<OmegaDownScript> tcp_scripts { get; set; }
        public List<OmegaDownCascadeLogic> cascaded_logic { get; set; }
    }

    /// <summary>
    /// Pairs a set of state flags with a list of OmegaOneService entries; nothing here requires at
    /// least one flag or entry.
    /// </summary>
    public class OmegaBaselineRuleService : OmegaBaselineRule
    {
        public int action { get; set; }
        /// <summary>
        /// Used as a regular expression only when auto_name_use_regexp is set; the pattern is never
        /// compiled or validated here.
        /// </summary>
        public string auto_name_pattern { get; set; }
        public bool auto_name_use_regexp { get; set; }
        public bool check_auto_start { get; set; }
        public bool continue_pending { get; set; }
        public bool fina { get; set; }
        public bool fire_even_corrected { get; set; }
        public bool fire_individual { get; set; }
        public bool ignore_delay_start { get; set; }
        public bool ignore_disabled { get; set; }
        public bool installed { get; set; }
        public int method { get; set; }
        public bool not_installed { get; set; }
        public bool pause_pending { get; set; }
        public bool paused { get; set; }
        public bool running { get; set; }
        public bool stalled { get; set; }
        public bool start_pending { get; set; }
        public bool stop_pending { get; set; }
        public bool stopped { get; set; }
        /// <summary>
        /// Null unless set; each entry names one service and has its own regexp and macro flags.
        /// </summary>
        public List<OmegaOneService> omegaruleoneservices { get; set; }
    }

    /// <summary>
    /// Names its processes through omegaruleoneprocs, which is null unless set.
    /// </summary>
    public class OmegaBaselineRuleProc : OmegaBaselineRule
    {
        public bool fina { get; set; }
        public bool fire_individual { get; set; }
        public int method { get; set; }
        public int op { get; set; }
        public bool stopped { get; set; }
        public int value_1 { get; set; }
        public int value_2 { get; set; }
        public List<OmegaOneProc> omegaruleoneprocs { get; set; }
    }

    /// <summary>
    /// Has two separate sets of match flags: one for instance_name and one for value.
    /// </summary>
    public class OmegaBaselineRuleAS400Text : OmegaBaselineRule
    {
        public int condition { get; set; }
        public bool fina { get; set; }
        public bool fire_individual { get; set; }
        public int instance_condition { get; set; }
        public bool instance_match_case { get; set; }
        public bool instance_match_whole_word { get; set; }
        public string instance_name { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_word { get; set; }
        public string object_name { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// past and past_unit are two ints kept apart; nothing here combines them or limits them.
    /// </summary>
    public class OmegaBaselineRuleAS400MsgQ : OmegaBaselineRule
    {
        public int condition { get; set; }
        public bool fina { get; set; }
        public string job_name { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_word { get; set; }
        public string message_id { get; set; }
        public int past { get; set; }
        public int past_unit { get; set; }
        public string queue_name { get; set; }
        public int severity_compare { get; set; }
        public int severity_value_1 { get; set; }
        public int severity_value_2 { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// KB is a text field with kb_compare beside it; ignore_older_than_days is an int that defaults
    /// to 0.
    /// </summary>
    public class OmegaBaselineRuleWUS : OmegaBaselineRule
    {
        public string KB { get; set; }
        public bool fina { get; set; }
        public bool ignore_driver { get; set; }
        public int ignore_older_than_days { get; set; }
        public bool include_non_msi { get; set; }
        public int kb_compare { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_word { get; set; }
        public int option { get; set; }
        public bool ps_remoting { get; set; }
        public string repository { get; set; }
        public bool save_prd_only { get; set; }
    }

    /// <summary>
    /// Holds an endpoint string and two error code ints with a compare code; none of these is
    /// checked here.
    /// </summary>
    public class OmegaBaselineRuleConnect : OmegaBaselineRule
    {
        public int connect { get; set; }
        public string endpoint { get; set; }
        public int errcode_1 { get; set; }
        public int errcode_2 { get; set; }
        public int errcode_compare { get; set; }
    }

    /// <summary>
    /// Several tests (test_exist, test_object_changed, test_object_size, test_object_time) are
    /// independent flags, and logic_and sits beside them.
    /// </summary>
    public class OmegaBaselineRuleFile : OmegaBaselineRule
    {
        public int changed_minutes { get; set; }
        public string container { get; set; }
        public bool dir_traverse { get; set; }
        public bool fire_individual { get; set; }
        public bool ignore_hidden { get; set; }
        public bool latest_only { get; set; }
        public bool logic_and { get; set; }
        public bool object_is_folder { get; set; }
        public string object_name { get; set; }
        public bool object_name_use_regex { get; set; }
        public int object_time_compare { get; set; }
        /// <summary>
        /// object_time_days, _hours and _minutes are three separate ints. Nothing here combines
        /// them or checks their ranges, so a value such as 90 minutes is kept as given.
        /// </summary>
        public int object_time_days { get; set; }
        public int object_time_hours { get; set; }
        public int object_time_minutes { get; set; }
        public bool or_test_object_changed { get; set; }
        public bool save_prd_only { get; set; }
        public bool save_since_create_time { get; set; }
        public bool save_sla { get; set; }
        public int size_compare { get; set; }
        public int size_unit { get; set; }
        /// <summary>
        /// size_value_1 and size_value_2 are ints beside size_unit and size_compare; their unit is
        /// not applied here.
        /// </summary>
        public int size_value_1 { get; set; }
        public int size_value_2 { get; set; }
        public string subfolder { get; set; }
        public bool subfolder_match_one { get; set; }
        public bool subfolder_use_regex { get; set; }
        public bool test_changed_use_content { get; set; }
        public bool test_exist { get; set; }
        public bool test_object_changed { get; set; }
        public bool test_object_size { get; set; }
        public bool test_object_time { get; set; }
        public bool use_utc { get; set; }
        public bool use_yesterday { get; set; }
    }

    /// <summary>
    /// command, script and parameters are independent strings, and any of them may be null.
    /// </summary>
    public class OmegaBaselineRuleCommand : OmegaBaselineRule
    {
        public string advanced_filter { get; set; }
        public string command { get; set; }
        public int condition { get; set; }
        public bool exclude { get; set; }
        public int exitcode { get; set; }
        public bool fina { get; set; }
        public int group { get; set; }
        public int group_compare { get; set; }
        public int group_value_1 { get; set; }
        public int group_value_2 { get; set; }
        public bool logic_and { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_word { get; set; }
        public string parameters { get; set; }
        public bool perf_value { get; set; }
        public bool save_prd_only { get; set; }
        public bool save_sla { get; set; }
        public string script { get; set; }
        public int timeout { get; set; }
        public bool use_ps_remoting { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Each of reg_1 and reg_2 is one of these. numeric_value_1, numeric_value_2 and string_value
    /// sit side by side; which of them counts is not decided here.
    /// </summary>
    public class OmegaRegCondition
    {
        public int loc { get; set; }
        public string path { get; set; }
        public int type { get; set; }
        public int compare { get; set; }
        public int numeric_value_1 { get; set; }
        public int numeric_value_2 { get; set; }
        public string string_value { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_word { get; set; }
    }

    /// <summary>
    /// One entry of tcp_scripts; the List keeps the entries in the order the caller gave them.
    /// </summary>
    public class OmegaDownScript
    {
        public string send { get; set; }
        public string keywords { get; set; }
        public bool match_case { get; set; }
        public bool use_regexp { get; set; }
        public bool end_with_newline { get; set; }
    }

    /// <summary>
    /// One entry of cascaded_logic; success and failure are ints and default to 0.
    /// </summary>
    public class OmegaDownCascadeLogic
    {
        public int option { get; set; }
        public string parameters { get; set; }
        public int success { get; set; }
        public int failure { get; set; }
    }

    /// <summary>
    /// One entry of omegaruleoneservices.
    /// </summary>
    public class OmegaOneService
    {
        public string display_name { get; set; }
        public string service_name { get; set; }
        public bool use_regexp { get; set; }
        public bool use_macro { get; set; }
    }

    /// <summary>
    /// One entry of omegaruleoneprocs.
    /// </summary>
    public class OmegaOneProc
    {
        public string name { get; set; }
        public string parameter { get; set; }
        public bool use_regexp { get; set; }
        public bool use_macro { get; set; }
    }
}
