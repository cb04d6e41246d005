/*
 * Defines the rows of the baseline rule table and of the child tables that hang off three rule
 * kinds. OmegaSDKRuleTableBase gives every rule a fresh uuid and a record header, which the rule
 * Add and Update of PelvatraOmega_COPIA stamp before saving. OmegaBaselineRuleTable holds the
 * columns of every kind at once. Each concrete kind derives from it, most adding nothing, while
 * the Down, Service and Proc kinds also own lists of child rows. Each child row points back
 * through mother_uuid and a virtual parent navigation.
 */
using System;
using System.Collections.Generic;
using PelvatraCommon;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// What every rule of the Omega database has: its key and record header.
    /// </summary>
    public abstract class OmegaSDKRuleTableBase
    {
        /// <summary>
        /// Set to a new Guid when the object is constructed, so a rule built in code has a key
        /// before it is added; a row loaded from the database gets its stored key in place of this
        /// one.
        /// </summary>
        public Guid uuid { get; set; } = Guid.NewGuid();
        /// <summary>
        /// Never null on a new object, which Stamp depends on since it calls Initialize on the
        /// header and writes md5_checksum into it.
        /// </summary>
        public record_header record_header { get; set; } = new record_header();
    }

    /// <summary>
    /// A row of VALNEVO_OMEGA_BASELINE_RULE. Each kind of rule is a class of its own, told apart by
    /// DISCRIMINATOR, and uses the columns its kind needs.
    /// </summary>
    public abstract class OmegaBaselineRuleTable : OmegaSDKRuleTableBase
    {
        /// <summary>
        /// Since every kind shares this one class, a kind keeps a value in each column it does not
        /// use; value-typed columns here are not nullable, so unused ones hold 0 or false rather
        /// than null.
        /// </summary>
        public string name { get; set; }
        public string description { get; set; }
        public string folder_path { get; set; }
        public string console_comment { get; set; }
        public bool check_occurrence { get; set; }
        public int occurrence { get; set; }
        public int retry_wait { get; set; }
        public bool save_response_time { get; set; }
        public int timeout { get; set; }
        public bool use_snmp { get; set; }
        public bool fina { get; set; }
        public bool logic_and { get; set; }
        /// <summary>
        /// The registry columns come as two sets, suffix _1 and _2, of the same shape: location,
        /// path, type, compare, two numeric values, a string value and two matching flags.
        /// </summary>
        public int reg_loc_1 { get; set; }
        public string reg_path_1 { get; set; }
        public int reg_type_1 { get; set; }
        public int reg_compare_1 { get; set; }
        /// <summary>
        /// Two numeric values per set sit beside one compare column, in the same way value_1 and
        /// value_2 sit beside compare further down.
        /// </summary>
        public int reg_numeric_value_1_1 { get; set; }
        public int reg_numeric_value_1_2 { get; set; }
        public string reg_string_value_1 { get; set; }
        public bool match_case_1 { get; set; }
        public bool match_whole_word_1 { get; set; }
        public int reg_loc_2 { get; set; }
        public string reg_path_2 { get; set; }
        public int reg_type_2 { get; set; }
        public int reg_compare_2 { get; set; }
        public int reg_numeric_value_2_1 { get; set; }
        public int reg_numeric_value_2_2 { get; set; }
        public string reg_string_value_2 { get; set; }
        public bool match_case_2 { get; set; }
        public bool match_whole_word_2 { get; set; }
        /// <summary>
        /// From here to status_not_available, one bool column per condition, with queue_length and
        /// queue_minute as the only numbers.
        /// </summary>
        public bool door_open { get; set; }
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
        /// <summary>
        /// Each named text column in this run (abnormal_job_queue, active_tcp_stack, job_queue,
        /// output_queue, subsystem) comes with a _condition number and _match_case and
        /// _match_whole_word flags of its own.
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
        /// <summary>
        /// The active_job columns keep the same condition and matching pattern, with the name and a
        /// type as further columns.
        /// </summary>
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
        public bool fire_individual { get; set; }
        public int job_cpu { get; set; }
        public int max_job_count { get; set; }
        public int acceptable_operation { get; set; }
        public int approaching_limit { get; set; }
        public int at_limit { get; set; }
        /// <summary>
        /// compare, value_1 and value_2 are plain int here, unlike the nullable int and double
        /// columns of the same names on the WebDefender rule table.
        /// </summary>
        public int compare { get; set; }
        public string counter_name { get; set; }
        public int exceed_limit { get; set; }
        public int instance_condition { get; set; }
        public bool instance_match_case { get; set; }
        public bool instance_match_whole_word { get; set; }
        public string instance_name { get; set; }
        public int major_overload { get; set; }
        public int rule_option { get; set; }
        public bool save_prd_only { get; set; }
        public int scale { get; set; }
        public int value_1 { get; set; }
        public int value_2 { get; set; }
        public int SSLMode { get; set; }
        public bool expired { get; set; }
        public int expiring { get; set; }
        public int port { get; set; }
        public string service { get; set; }
        public bool untrusted { get; set; }
        public int api_retry { get; set; }
        public int api_timeout { get; set; }
        public bool double_check { get; set; }
        public string exist_file_path { get; set; }
        public int final_method { get; set; }
        public string final_unc_path { get; set; }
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
        public bool ssl { get; set; }
        public int tcp_port { get; set; }
        public int action { get; set; }
        public string auto_name_pattern { get; set; }
        public bool auto_name_use_regexp { get; set; }
        public bool check_auto_start { get; set; }
        public bool continue_pending { get; set; }
        public bool fire_even_corrected { get; set; }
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
        public int op { get; set; }
        /// <summary>
        /// condition, match_case and match_whole_word without a prefix are columns of their own,
        /// separate from the prefixed sets above.
        /// </summary>
        public int condition { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_word { get; set; }
        public string object_name { get; set; }
        public string value { get; set; }
        public string job_name { get; set; }
        public string message_id { get; set; }
        public int past { get; set; }
        public int past_unit { get; set; }
        public string queue_name { get; set; }
        /// <summary>
        /// severity, errcode, size and group each pair a _compare column with two value columns in
        /// the same way as compare with value_1 and value_2.
        /// </summary>
        public int severity_compare { get; set; }
        public int severity_value_1 { get; set; }
        public int severity_value_2 { get; set; }
        public string KB { get; set; }
        public bool ignore_driver { get; set; }
        public int ignore_older_than_days { get; set; }
        public bool include_non_msi { get; set; }
        public int kb_compare { get; set; }
        public bool ps_remoting { get; set; }
        public string repository { get; set; }
        public int connect { get; set; }
        public string endpoint { get; set; }
        public int errcode_1 { get; set; }
        public int errcode_2 { get; set; }
        public int errcode_compare { get; set; }
        public int changed_minutes { get; set; }
        public string container { get; set; }
        public bool dir_traverse { get; set; }
        public bool ignore_hidden { get; set; }
        public bool latest_only { get; set; }
        public bool object_is_folder { get; set; }
        public bool object_name_use_regex { get; set; }
        public int object_time_compare { get; set; }
        public int object_time_days { get; set; }
        public int object_time_hours { get; set; }
        public int object_time_minutes { get; set; }
        public bool or_test_object_changed { get; set; }
        public bool save_since_create_time { get; set; }
        public bool save_sla { get; set; }
        public int size_compare { get; set; }
        public int size_unit { get; set; }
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
        public string advanced_filter { get; set; }
        public string command { get; set; }
        public bool exclude { get; set; }
        public int exitcode { get; set; }
        public int group { get; set; }
        public int group_compare { get; set; }
        public int group_value_1 { get; set; }
        public int group_value_2 { get; set; }
        public string parameters { get; set; }
        public bool perf_value { get; set; }
        public string script { get; set; }
        public bool use_ps_remoting { get; set; }
        public bool bundled { get; set; }
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Computed by the same RecordHelper.CalculateCheckSum that Stamp in PelvatraOmega_COPIA
        /// calls when it fills record_header.md5_checksum, over this rule object.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// The kinds from here to OmegaRulePerfTable add no columns; apart from the three with child
    /// lists, they differ from one another only by type.
    /// </summary>
    public class OmegaRuleSLATable : OmegaBaselineRuleTable
    {
    }

    public class OmegaRuleRegTable : OmegaBaselineRuleTable
    {
    }

    public class OmegaRulePrinterTable : OmegaBaselineRuleTable
    {
    }

    public class OmegaRuleAS400StatusTable : OmegaBaselineRuleTable
    {
    }

    public class OmegaRuleAS400PerfTable : OmegaBaselineRuleTable
    {
    }

    public class OmegaRuleSSLCertTable : OmegaBaselineRuleTable
    {
    }

    /// <summary>
    /// A Down rule owns two kinds of child rows, scripts and cascade logic rows; both lists start
    /// empty, so rows can be added to a new rule at once.
    /// </summary>
    public class OmegaRuleDownTable : OmegaBaselineRuleTable
    {
        /// <summary>
        /// virtual lets Entity Framework load the children lazily when proxies are in use; each
        /// child row's mother_uuid and parent point back at this rule.
        /// </summary>
        public virtual ICollection<OmegaRuleDownScriptTable> omegaruledownscripts { get; set; } = new List<OmegaRuleDownScriptTable>();
        public virtual ICollection<OmegaRuleDownCascadeLogicTable> omegaruledowncascadelogics { get; set; } = new List<OmegaRuleDownCascadeLogicTable>();
    }

    public class OmegaRuleServiceTable : OmegaBaselineRuleTable
    {
        /// <summary>
        /// Same pattern as the Down lists: an empty list at construction, filled with
        /// OmegaRuleOneServiceTable rows whose parent is this rule.
        /// </summary>
        public virtual ICollection<OmegaRuleOneServiceTable> omegaruleoneservices { get; set; } = new List<OmegaRuleOneServiceTable>();
    }

    public class OmegaRuleProcTable : OmegaBaselineRuleTable
    {
        /// <summary>
        /// Likewise an empty list at construction, holding OmegaRuleOneProcTable rows whose parent
        /// is this rule.
        /// </summary>
        public virtual ICollection<OmegaRuleOneProcTable> omegaruleoneprocs { get; set; } = new List<OmegaRuleOneProcTable>();
    }

    public class OmegaRuleAS400TextTable : OmegaBaselineRuleTable
    {
    }

    public class OmegaRuleAS400MsgQTable : OmegaBaselineRuleTable
    {
    }

    public class OmegaRuleWUSTable : OmegaBaselineRuleTable
    {
    }

    public class OmegaRuleConnectTable : OmegaBaselineRuleTable
    {
    }

    public class OmegaRuleFileTable : OmegaBaselineRuleTable
    {
    }

    public class OmegaRuleCommandTable : OmegaBaselineRuleTable
    {
    }

    public class OmegaRulePSTable : OmegaBaselineRuleTable
    {
    }

    public class OmegaRuleWMITable : OmegaBaselineRuleTable
    {
    }

    public class OmegaRuleUnixTable : OmegaBaselineRuleTable
    {
    }

    /// <summary>
    /// Distinct from OmegaSDKRulePerfTable of the WebDefender data, which derives from
    /// OmegaSDKRuleTable rather than from this class.
    /// </summary>
    public class OmegaRulePerfTable : OmegaBaselineRuleTable
    {
    }

    /// <summary>
    /// One script row of a Down rule, with its own fresh uuid, mother_uuid for the owning rule and
    /// rank; it derives from no rule base, so it has no record header or checksum of its own.
    /// </summary>
    public class OmegaRuleDownScriptTable
    {
        public Guid uuid { get; set; } = Guid.NewGuid();
        public Guid mother_uuid { get; set; }
        public int rank { get; set; }
        public string send { get; set; }
        public string keywords { get; set; }
        public bool match_case { get; set; }
        public bool use_regexp { get; set; }
        public bool end_with_newline { get; set; }

        /// <summary>
        /// Navigation back to the owning Down rule, the counterpart of omegaruledownscripts, kept
        /// alongside mother_uuid.
        /// </summary>
        public virtual OmegaRuleDownTable parent { get; set; }
    }

    /// <summary>
    /// A cascade logic row of a Down rule, built like the script rows with a fresh uuid,
    /// mother_uuid and rank; success and failure are plain int columns.
    /// </summary>
    public class OmegaRuleDownCascadeLogicTable
    {
        public Guid uuid { get; set; } = Guid.NewGuid();
        public Guid mother_uuid { get; set; }
        public int rank { get; set; }
        public int option { get; set; }
        public string parameters { get; set; }
        public int success { get; set; }
        public int failure { get; set; }

        public virtual OmegaRuleDownTable parent { get; set; }
    }

    /// <summary>
    /// A service entry of a Service rule; display_name and service_name are separate columns, with
    /// use_regexp and use_macro as flags for the whole row.
    /// </summary>
    public class OmegaRuleOneServiceTable
    {
        public Guid uuid { get; set; } = Guid.NewGuid();
        public Guid mother_uuid { get; set; }
        public string display_name { get; set; }
        public string service_name { get; set; }
        public bool use_regexp { get; set; }
        public bool use_macro { get; set; }

        public virtual OmegaRuleServiceTable parent { get; set; }
    }

    /// <summary>
    /// A process entry of a Proc rule, shaped like the service entries with name and parameter in
    /// place of the two service names.
    /// </summary>
    public class OmegaRuleOneProcTable
    {
        public Guid uuid { get; set; } = Guid.NewGuid();
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public string parameter { get; set; }
        public bool use_regexp { get; set; }
        public bool use_macro { get; set; }

        /// <summary>
        /// Back to the owning Proc rule; as with the other child rows, no record header is stamped
        /// on it.
        /// </summary>
        public virtual OmegaRuleProcTable parent { get; set; }
    }
}
