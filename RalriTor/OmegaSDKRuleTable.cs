/*
 * Holds one rule row as an Entity Framework entity. Its scalar properties are the columns,
 * record_header is embedded as a complex type whose columns MapRecordColumns names, and three
 * virtual collections hold its child rows. The properties fall into groups by prefix: general rule
 * settings, the bool? flags from stalled to pause_pending, the performance counter settings, and
 * the ps_, ldap_, dns_ and active_directory_ settings. Several of these groups repeat the same
 * five thresholds, from acceptable_operation to major_overload.
 */
using System;
using System.Collections.Generic;

namespace RalriTor
{
    /// <summary>
    /// A rule of an SDK product (e.g. VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE); each product's data context
    /// maps it to its own table.
    /// </summary>
    public class OmegaSDKRuleTable
    {
        /// <summary>
        /// A Guid is a value type, so this is Guid.Empty until it is assigned and can never be
        /// null.
        /// </summary>
        public Guid uuid { get; set; }
        /// <summary>
        /// A newly built rule starts with an empty header rather than null. EF stores its members
        /// in the CREATE_*, MODIFY_* and MD5_CHECKSUM columns that MapRecordColumns names.
        /// </summary>
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public Guid rule_type { get; set; }
        /// <summary>
        /// Null leaves the access level unset. By EF convention a nullable int maps to a nullable
        /// column, while the plain bool members such as bundled, logeach and check_occurrence are
        /// required columns that a new object fills with false.
        /// </summary>
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public bool no_raise_event { get; set; }
        public string description { get; set; }
        public string rule_category { get; set; }
        public string subcategory { get; set; }
        public string folder_path { get; set; }
        public string console_comment { get; set; }
        public bool save_to_apu { get; set; }
        public string data_store { get; set; }
        public bool logeach { get; set; }
        public int? logeach_after { get; set; }
        /// <summary>
        /// check_occurrence is a required flag, while occurrence, reset_after and
        /// ignore_same_event_lookback are nullable, so these counts may be absent even when the
        /// flag is true.
        /// </summary>
        public bool check_occurrence { get; set; }
        public int? occurrence { get; set; }
        public int? reset_after { get; set; }
        public int? ignore_same_event_lookback { get; set; }
        public string url { get; set; }
        public string runbook { get; set; }
        public string application { get; set; }
        /// <summary>
        /// Each of the ten flags from stalled to pause_pending has three states: true, false, or
        /// null for unset.
        /// </summary>
        public bool? stalled { get; set; }
        public bool? installed { get; set; }
        public bool? not_installed { get; set; }
        public bool? running { get; set; }
        public bool? stopped { get; set; }
        public bool? paused { get; set; }
        public bool? start_pending { get; set; }
        public bool? stop_pending { get; set; }
        public bool? continue_pending { get; set; }
        public bool? pause_pending { get; set; }
        public int? service_method { get; set; }
        public int? action { get; set; }
        public bool? fire_even_corrected { get; set; }
        public bool? service_fire_individual { get; set; }
        public bool? service_fina { get; set; }
        public bool? ignore_disabled { get; set; }
        public int? rule_option { get; set; }
        public int? perf_data_method { get; set; }
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public bool? perf_instance_include { get; set; }
        public string perf_instance { get; set; }
        public bool? instance_use_regexp { get; set; }
        /// <summary>
        /// These are stored as bare int? codes, and this class defines no enum or range for them.
        /// </summary>
        public int? algorithm { get; set; }
        public int? calculation { get; set; }
        public int? delta_interval { get; set; }
        public int? scale { get; set; }
        public int? compare { get; set; }
        /// <summary>
        /// value_1 and value_2 are integers, so a fractional limit cannot be stored here.
        /// </summary>
        public int? value_1 { get; set; }
        public int? value_2 { get; set; }
        /// <summary>
        /// This is the first of the five thresholds: acceptable_operation, approaching_limit,
        /// at_limit, exceed_limit and major_overload. The ldap_, dns_ and active_directory_ groups
        /// repeat the same five names with their prefix.
        /// </summary>
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }
        public int? continue_check { get; set; }
        public int? subrule_logic { get; set; }
        public bool? perf_data_fire_individual { get; set; }
        public bool? perf_data_fina { get; set; }
        public bool? match_instance { get; set; }
        public bool? save_prd_only { get; set; }
        public int? volume_label_condition { get; set; }
        public string volume_label_value { get; set; }
        public bool? volume_label_match_case { get; set; }
        public bool? volume_label_match_whole_word { get; set; }
        /// <summary>
        /// ps_script and ps_pre_script hold script text as plain strings with no length set in this
        /// class. The parameters of the script live in the omegasdkrulepsparams child rows.
        /// </summary>
        public int? ps_timeout { get; set; }
        public bool? broken_if_ps_timeout { get; set; }
        public string ps_titile { get; set; }
        public bool? hide_ps_script { get; set; }
        public string ps_script { get; set; }
        public string ps_pre_script { get; set; }
        public string ldap_container { get; set; }
        public string ldap_group_name { get; set; }
        public bool? ldap_include_nested { get; set; }
        public int? ldap_ignore_past { get; set; }
        public int? ldap_past_unit { get; set; }
        public int? ldap_query_type { get; set; }
        public int? ldap_param_value_1 { get; set; }
        public int? ldap_param_value_2 { get; set; }
        public int? ldap_compare { get; set; }
        public int? ldap_acceptable_operation { get; set; }
        public int? ldap_approaching_limit { get; set; }
        public int? ldap_at_limit { get; set; }
        public int? ldap_exceed_limit { get; set; }
        public int? ldap_major_overload { get; set; }
        public int? ldap_ad_type { get; set; }
        public string ldap_ad_path { get; set; }
        public bool? ldap_append_to_ad_path { get; set; }
        public string ldap_class_name_value { get; set; }
        public string ldap_custom_filter { get; set; }
        public bool? ldap_match_all_nodes { get; set; }
        /// <summary>
        /// The two attribute conditions share one layout: a name, a compare code, two numeric
        /// values, a text value and two match flags. ldap_additional_logic sits between the first
        /// and the second condition.
        /// </summary>
        public string ldap_attr_name_1 { get; set; }
        public int? ldap_compare_1 { get; set; }
        public int? ldap_attr_1_value_1 { get; set; }
        public int? ldap_attr_1_value_2 { get; set; }
        public string ldap_attr_1_value { get; set; }
        public bool? ldap_attr_1_match_case { get; set; }
        public bool? ldap_attr_1_match_whole_word { get; set; }
        public int? ldap_additional_logic { get; set; }
        public string ldap_attr_name_2 { get; set; }
        public int? ldap_compare_2 { get; set; }
        public int? ldap_attr_2_value_1 { get; set; }
        public int? ldap_attr_2_value_2 { get; set; }
        public string ldap_attr_2_value { get; set; }
        public bool? ldap_attr_2_match_case { get; set; }
        public bool? ldap_attr_2_match_whole_word { get; set; }
        public int? ldap_attr_mulval { get; set; }
        public bool? ldap_save_prd_only { get; set; }
        public bool? ldap_fina { get; set; }
        /// <summary>
        /// The dns_ group has its own five thresholds, separate from the perf and ldap ones, and a
        /// flag for testing response time.
        /// </summary>
        public string dns_object_name { get; set; }
        public int? dns_object_type { get; set; }
        public bool? dns_test_response_time { get; set; }
        public bool? dns_save_prd_only { get; set; }
        public int? dns_acceptable_operation { get; set; }
        public int? dns_approaching_limit { get; set; }
        public int? dns_at_limit { get; set; }
        public int? dns_exceed_limit { get; set; }
        public int? dns_major_overload { get; set; }
        public string active_directory_logon_user { get; set; }
        public string active_directory_password { get; set; }
        public bool? active_directory_test_response_time { get; set; }
        public bool? active_directory_save_prd_only { get; set; }
        public int? active_directory_acceptable_operation { get; set; }
        public int? active_directory_approaching_limit { get; set; }
        public int? active_directory_at_limit { get; set; }
        public int? active_directory_exceed_limit { get; set; }
        public int? active_directory_major_overload { get; set; }

        /// <summary>
        /// Each collection is virtual and starts as an empty list, so children can be added to a
        /// new rule without a null check. Being virtual also lets EF override the collections in a
        /// proxy for lazy loading when proxies are enabled.
        /// </summary>
        public virtual ICollection<OmegaSDKRuleOneCounterTable> omegasdkruleonecounters { get; set; } = new List<OmegaSDKRuleOneCounterTable>();
        public virtual ICollection<OmegaSDKRulePSParamTable> omegasdkrulepsparams { get; set; } = new List<OmegaSDKRulePSParamTable>();
        public virtual ICollection<OmegaSDKRuleOneServiceTable> omegasdkruleoneservices { get; set; } = new List<OmegaSDKRuleOneServiceTable>();
    }
}
