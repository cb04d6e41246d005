/*
 * Holds one relator definition with its scheduling, access, suspension, time zone, priority,
 * tracing, post-relator and prerequisite settings, and owns six child lists: rules, monitoring
 * groups, schedules, escalations, notifications and alerts. calculateCheckSum hands the whole
 * object to RecordHelper from PelvatraCommon for a checksum string.
 */
using System;
using System.Collections.Generic;
using PelvatraCommon;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_RELATOR.
    /// </summary>
    public class OmegaRelatorTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folderPath { get; set; }
        public bool testmode { get; set; }
        /// <summary>
        /// suspend_start_time_utc and suspend_minutes are both nullable; the class does not tie
        /// them together, so either can be set alone.
        /// </summary>
        public DateTime? suspend_start_time_utc { get; set; }
        public int? suspend_minutes { get; set; }
        public int? pool_id { get; set; }
        public bool auto_resolution { get; set; }
        public bool use_time_zone { get; set; }
        public string time_zone { get; set; }
        public bool dst { get; set; }
        public bool rerun_if_cancelled { get; set; }
        public int? sla_root_cause { get; set; }
        public bool fire_group_alert_always { get; set; }
        public int? fire_once_every { get; set; }
        public int? recheck_interval { get; set; }
        public int? priority { get; set; }
        public string custom_priority_text { get; set; }
        public int trace_flag { get; set; }
        /// <summary>
        /// post_relator_uuid is nullable, so a relator may have no post relator; the two numbers
        /// after it are nullable too.
        /// </summary>
        public Guid? post_relator_uuid { get; set; }
        public int? post_relator_every { get; set; }
        public int? post_relator_for { get; set; }
        public bool post_relator_broken_node_only { get; set; }
        public bool not_run_rules_on_inaccessible_node { get; set; }
        public string run_prereq_rule_on_custom_node { get; set; }
        public bool fire_event_on_prereq_rule { get; set; }
        /// <summary>
        /// prereq_rule_sla_status is a nullable bool, keeping null apart from false.
        /// </summary>
        public bool? prereq_rule_sla_status { get; set; }
        public string prereq_rule_sla_instance { get; set; }
        public string category { get; set; }
        public string subcategory { get; set; }
        public int? timeout { get; set; }

        /// <summary>
        /// Each child list starts empty, so a new relator can take children without null checks;
        /// there is one separate list per child kind.
        /// </summary>
        public virtual ICollection<OmegaRelatorRuleTable> omegarelatorrules { get; set; } = new List<OmegaRelatorRuleTable>();
        public virtual ICollection<OmegaRelatorMGroupTable> omegarelatormgroups { get; set; } = new List<OmegaRelatorMGroupTable>();
        public virtual ICollection<OmegaRelatorScheduleTable> omegarelatorschedules { get; set; } = new List<OmegaRelatorScheduleTable>();
        public virtual ICollection<OmegaRelatorEscalationTable> omegarelatorescalations { get; set; } = new List<OmegaRelatorEscalationTable>();
        public virtual ICollection<OmegaRelatorNotificationTable> omegarelatornotifications { get; set; } = new List<OmegaRelatorNotificationTable>();
        public virtual ICollection<OmegaRelatorAlertTable> omegarelatoralerts { get; set; } = new List<OmegaRelatorAlertTable>();

        /// <summary>
        /// Adds no logic of its own; the result is whatever RecordHelper.CalculateCheckSum returns
        /// for this row.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
