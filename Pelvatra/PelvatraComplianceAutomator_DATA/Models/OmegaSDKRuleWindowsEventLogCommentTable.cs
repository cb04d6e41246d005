/*
 * Row type holding a comment text for an event_id string, tied through mother_uuid and parent to
 * one OmegaSDKRuleTable row.
 */
using System;
using RalriTor;

namespace PelvatraComplianceAutomator_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT.
    /// </summary>
    public class OmegaSDKRuleWindowsEventLogCommentTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string event_id { get; set; }
        public string comment { get; set; }

        public virtual OmegaSDKRuleTable parent { get; set; }
    }
}
