/*
 * Holds the settings of one filter on a report column: names, an integer column type, and nullable
 * number, date and text condition groups.
 */
using System;
using PelvatraCommon;
using System.Xml.Serialization;

namespace AlriRio
{
    public enum OmegaReportRSColumnType
    {
        String = 0,
        Date = 1,
        Number = 2
    }

    public class OmegaReportOneRSFilter
    {
        public string display_name { get; set; }
        public string column_name { get; set; }
        /// <summary>
        /// Stored as an int; OmegaReportRSColumnType gives 0 String, 1 Date, 2 Number.
        /// </summary>
        public int column_type { get; set; }

        public NumericCondition? numberCondition { get; set; }
        public int? upperNumberLimit { get; set; }
        public int? lowerNumberLimit { get; set; }

        /// <summary>
        /// Date filters reuse NumericCondition rather than a date-specific condition type.
        /// </summary>
        public NumericCondition? dateCondition { get; set; }
        public DateTime? upperDateLimit { get; set; }
        public DateTime? lowerDateLimit { get; set; }

        public TextCondition? stringCondition { get; set; }
        public string stringValue { get; set; }
        public bool? stringMatchCase { get; set; }
        public bool? stringMatchWholeWord { get; set; }
    }
}
