/*
 * Holds one row with machine, object, counter and instance strings, exposed as perfvalues on
 * PelvatraSIEM_DataContext, together with its per-day values.
 */
using System;
using System.Collections.Generic;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_SIEM_PERF_VALUE_MOTHER.
    /// </summary>
    public class PerfValueTable
    {
        public Guid uuid { get; set; }
        public string machine { get; set; }
        public string @object { get; set; }
        public string counter { get; set; }
        public string instance { get; set; }

        /// <summary>
        /// The list starts empty rather than null on a new instance, so day values can be added
        /// before the row is saved.
        /// </summary>
        public virtual ICollection<PerfDayValueTable> perfdayvalues { get; set; } = new List<PerfDayValueTable>();
    }
}
