using System;

namespace RalriTor
{
    /// <summary>
    /// Who created and last changed a row, and when (UTC), with the MD5 checksum of its content.
    /// </summary>
    public class record_header
    {
        public DateTime create_time_utc { get; set; }
        public string create_user { get; set; }
        public string create_machine { get; set; }
        public string create_domain { get; set; }
        public DateTime modify_time_utc { get; set; }
        public string modify_user { get; set; }
        public string modify_machine { get; set; }
        public string modify_domain { get; set; }
        public string md5_checksum { get; set; }
    }
}
