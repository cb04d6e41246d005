/*
 * Holds an archived console event as one flat row. It keeps the event's machine, rule, keywords,
 * priority and texts together with its handling state: status, answer, operator and fire times. It
 * has no record header, row version or child rows.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_CONSOLE_ARCHIVE.
    /// </summary>
    public class EventArchiveTable
    {
        public Guid uuid { get; set; }
        public string relator { get; set; }
        public string machine { get; set; }
        public string rule_category { get; set; }
        public string rule { get; set; }
        public string port { get; set; }
        /// <summary>
        /// keywords is a single string here, whereas the live console keeps its keywords as child
        /// EventKeywordTable rows.
        /// </summary>
        public string keywords { get; set; }
        public int priority { get; set; }
        public string custom_priority_text { get; set; }
        public string app_name { get; set; }
        public string scheduler { get; set; }
        public string engine { get; set; }
        public DateTime alert_time_utc { get; set; }
        public DateTime record_time_utc { get; set; }
        public string short_description { get; set; }
        public string long_description { get; set; }
        public int? severity { get; set; }
        public string console_comment { get; set; }
        public int status { get; set; }
        public string alert_memo { get; set; }
        public DateTime? answer_time_utc { get; set; }
        public string memo { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword operator be used as the property name; the property
        /// itself is named operator.
        /// </summary>
        public string @operator { get; set; }
        public DateTime? alert_fire_time_utc { get; set; }
        public string agmonitoringgroup { get; set; }
        public DateTime? operator_time_utc { get; set; }
        public string agrecipients { get; set; }
        public string vendor { get; set; }
    }
}
