/*
 * Keeps an integer occurrence count next to the relator, rule category, rule, machine, vendor and
 * keyword strings it belongs with; AAM_DataContext declares no relation for it.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_OCCUR.
    /// </summary>
    public class EventOccurTable
    {
        public Guid uuid { get; set; }
        public string relator { get; set; }
        public string rule_category { get; set; }
        public string rule { get; set; }
        public string machine { get; set; }
        public string vendor { get; set; }
        public string keyword { get; set; }
        public int occurrence { get; set; }
    }
}
