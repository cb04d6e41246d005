/*
 * Holds a memo copy of an event's descriptive fields (machine, rule, keywords, texts, severity,
 * vendor and an sla flag) under one event instance, reached through that instance's eventeapmemos
 * collection.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_CONSOLE_EAP_MEMO.
    /// </summary>
    public class EventEAPMemoTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string machine { get; set; }
        public bool sla { get; set; }
        public string rule_category { get; set; }
        public string rule { get; set; }
        public string keywords { get; set; }
        public string app_name { get; set; }
        public string short_description { get; set; }
        public string long_description { get; set; }
        public int? severity { get; set; }
        public string console_comment { get; set; }
        public string vendor { get; set; }

        public virtual EventInstanceTable parent { get; set; }
    }
}
