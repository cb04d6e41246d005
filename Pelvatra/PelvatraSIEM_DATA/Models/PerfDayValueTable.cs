/*
 * Holds one row of per-day performance values, exposed as perfdayvalues on
 * PelvatraSIEM_DataContext and prepared by PreparePerfDayValueTable during CheckDatabase. Every
 * column is non-nullable, and three groups, the plain one, workhours_ and offhours_, each carry an
 * int count and four double statistics.
 */
using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_SIEM_PERF_DAY_VALUE.
    /// </summary>
    public class PerfDayValueTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public DateTime date_utc { get; set; }
        public int total { get; set; }
        public double averval { get; set; }
        public double maxval { get; set; }
        public double minval { get; set; }
        public double lastval { get; set; }
        public int workhours_total { get; set; }
        public double workhours_averval { get; set; }
        public double workhours_maxval { get; set; }
        public double workhours_minval { get; set; }
        public double workhours_lastval { get; set; }
        public int offhours_total { get; set; }
        public double offhours_averval { get; set; }
        public double offhours_maxval { get; set; }
        public double offhours_minval { get; set; }
        public double offhours_lastval { get; set; }
        public DateTime last_data_point_utc { get; set; }

        /// <summary>
        /// parent is virtual, so Entity Framework can put a lazily loading proxy in its place; the
        /// other side of the link is PerfValueTable.perfdayvalues.
        /// </summary>
        public virtual PerfValueTable parent { get; set; }
    }
}
