using System.Collections.Generic;
using PelvatraDbAudit;

namespace PelvatraAtlas_DATA
{
    public abstract partial class PelvatraAtlas_DataContext
    {
        /// <summary>
        /// Whom the changes saved through this context are recorded for; null records nothing.
        /// </summary>
        internal DbAuditUser AuditUser { get; set; }

        /// <summary>
        /// Saves, filling in the checksum of rows that have none and handing the audit entries to
        /// the audit user.
        /// </summary>
        public override int SaveChanges()
        {
            List<DbAuditLog> logs = DbAudit.BeforeSave(this, AuditUser);
            int result = base.SaveChanges();
            DbAudit.AfterSave(logs, AuditUser);
            return result;
        }
    }
}
