/*
 * Holds one runtime statistics row: a name, a date, a category and a vendor, plus the counters
 * request, instance, alert and discarded, with no record header or row version.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_RUNTIME_STAT.
    /// </summary>
    public class AAMRuntimeStatTable
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public DateTime date { get; set; }
        public int category { get; set; }
        public string vendor { get; set; }
        public int request { get; set; }
        public int instance { get; set; }
        public int alert { get; set; }
        public int discarded { get; set; }
    }
}
