using System;
using System.Collections.Generic;

namespace PelvatraDbAudit
{
    public enum DbAuditLogLevel
    {
        /// <summary>
        /// One entry per added, changed or deleted record.
        /// </summary>
        GENERAL
    }

    /// <summary>
    /// Who changes the data through a context opened with this user. After each save the
    /// context hands its audit entries, with one batch ID, to fnExternalSaveAuditLogs.
    /// </summary>
    public class DbAuditUser
    {
        public string user { get; set; }
        public string workstation { get; set; }
        public string objectname { get; set; }
        public DbAuditLogLevel level { get; set; }
        public Action<List<DbAuditLog>, Guid, DbAuditUser> fnExternalSaveAuditLogs { get; set; }
    }

    /// <summary>
    /// One audited change of one record.
    /// </summary>
    public class DbAuditLog
    {
        public Guid uuid { get; set; }
        public Guid batch_uuid { get; set; }
        public DateTime event_time_utc { get; set; }
        public string user { get; set; }
        public string workstation { get; set; }
        public string object_name { get; set; }
        public string table_name { get; set; }
        public string operation { get; set; }
        public string record_name { get; set; }
    }
}
