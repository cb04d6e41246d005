using System;

namespace RalriTor
{
    /// <summary>
    /// The edit lock of a row: its status and who holds it since when (UTC).
    /// </summary>
    public class record_lock
    {
        public int? status { get; set; }
        public int? component { get; set; }
        public int? user_type { get; set; }
        public string user { get; set; }
        public string domain { get; set; }
        public string machine { get; set; }
        public string module { get; set; }
        public int? process_id { get; set; }
        public int? thread_id { get; set; }
        public DateTime? lock_time_utc { get; set; }
    }
}
