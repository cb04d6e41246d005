/*
 * Works around a data context's save in two steps. BeforeSave runs while the changes are still
 * tracked: it fills missing checksums and builds audit entries. AfterSave runs once the save has
 * gone through and hands those entries, with a fresh batch ID, to the audit user's callback.
 * BeforeSave must come before SaveChanges, because the save resets entry states and detaches
 * deleted rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Reflection;
using PelvatraCommon;

namespace PelvatraDbAudit
{
    /// <summary>
    /// What the product's data contexts do around a save: rows added or changed without a
    /// checksum get one, and with an audit user each added, changed or deleted row is recorded.
    /// </summary>
    internal static class DbAudit
    {
        public static List<DbAuditLog> BeforeSave(DbContext context, DbAuditUser auditUser)
        {
            List<DbAuditLog> logs = new List<DbAuditLog>();
            DateTime now = DateTime.UtcNow;

            // ToList takes a snapshot of the tracked entries before any entity is touched.
            foreach (DbEntityEntry entry in context.ChangeTracker.Entries().Where(m => m.State == EntityState.Added || m.State == EntityState.Modified || m.State == EntityState.Deleted).ToList())
            {
                object entity = entry.Entity;
                if (entry.State != EntityState.Deleted)
                {
                    // Read by reflection; entities without a record_header property get no
                    // checksum. An existing checksum is kept, so callers clear it to force a new
                    // one.
                    record_header header = entity.GetType().GetProperty("record_header")?.GetValue(entity) as record_header;
                    if (header != null && string.IsNullOrEmpty(header.md5_checksum))
                        header.md5_checksum = RecordHelper.CalculateCheckSum(entity);
                }

                // Without a callback there is nothing to hand entries to, but checksums are still
                // filled above.
                if (auditUser == null || auditUser.fnExternalSaveAuditLogs == null)
                    continue;

                // If the entity has neither property, Convert.ToString(null) makes record_name an
                // empty string.
                PropertyInfo name = entity.GetType().GetProperty("name") ?? entity.GetType().GetProperty("uuid");
                logs.Add(new DbAuditLog
                {
                    uuid = Guid.NewGuid(),
                    event_time_utc = now,
                    user = auditUser.user,
                    workstation = auditUser.workstation,
                    object_name = auditUser.objectname,
                    table_name = ObjectContext.GetObjectType(entity.GetType()).Name,
                    operation = entry.State.ToString(),
                    record_name = Convert.ToString(name?.GetValue(entity))
                });
            }

            return logs;
        }

        public static void AfterSave(List<DbAuditLog> logs, DbAuditUser auditUser)
        {
            // A non-empty list implies BeforeSave saw a non-null auditUser with a callback, so
            // this call is covered.
            if (logs.Count > 0)
                auditUser.fnExternalSaveAuditLogs(logs, Guid.NewGuid(), auditUser);
        }
    }
}
