/*
 * Holds one policy row, exposed as policys on PelvatraSIEM_DataContext and prepared by
 * PreparePolicyTable during CheckDatabase, along with its list of PolicyParamTable rows.
 * calculateCheckSum hands the whole object to RecordHelper, the same helper that Get, Add and
 * ClearObjectDB in PelvatraSIEM_COPIA call.
 */
using System;
using PelvatraCommon;
using System.Collections.Generic;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_SIEM_POLICY.
    /// </summary>
    public class PolicyTable
    {
        public Guid uuid { get; set; }
        /// <summary>
        /// record_header starts as a new instance, so code that stamps or reads the header of a
        /// freshly created policy needs no null check.
        /// </summary>
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public Guid logic_uuid { get; set; }
        public int ignore_past { get; set; }
        public int past_unit { get; set; }
        public string repository { get; set; }
        /// <summary>
        /// The three thresholds are nullable ints, so an unset threshold stays distinct from 0; the
        /// bool properties are not nullable and default to false.
        /// </summary>
        public int? threshold { get; set; }
        public int? work_hour_threshold { get; set; }
        public int? off_hour_threshold { get; set; }
        public bool use_past_average { get; set; }
        public string instances { get; set; }
        public int? instance_condition { get; set; }
        public bool instance_match_case { get; set; }
        public bool instance_match_whole_word { get; set; }
        public bool save_all_instance { get; set; }
        public string monitoring_groups { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folder_path { get; set; }
        public string console_comment { get; set; }
        public bool save_to_apu { get; set; }
        public string data_store { get; set; }
        public bool logeach { get; set; }
        public int? logeach_after { get; set; }
        public bool check_occurrence { get; set; }
        public int? occurrence { get; set; }
        public int? reset_after { get; set; }
        public int? ignore_same_event_lookback { get; set; }
        public string url { get; set; }
        public string runbook { get; set; }
        public string application { get; set; }
        public string calendar { get; set; }
        public string start_time { get; set; }
        public int? repeat_every { get; set; }
        public int repeat_every_unit { get; set; }
        public string repeat_until { get; set; }
        public string alert { get; set; }
        public bool testmode { get; set; }
        public int trace_flag { get; set; }
        public string servicenow_extra { get; set; }
        public string category { get; set; }
        public string subcategory { get; set; }

        /// <summary>
        /// policyparams starts as an empty list rather than null, so parameters can be added to a
        /// new policy straight away.
        /// </summary>
        public virtual ICollection<PolicyParamTable> policyparams { get; set; } = new List<PolicyParamTable>();

        /// <summary>
        /// Returns whatever RecordHelper.CalculateCheckSum computes for this instance; the method
        /// stores nothing, so each call works from the current property values.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
