using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Reflection;
using log4net;
using PelvatraDbAudit;
using PelvatraGSO_DATA.Models;

namespace PelvatraGSO_DATA
{
    /// <summary>
    /// The tables of the Pelvatra GSO database (global settings shared by all generators). Each
    /// database engine has a context deriving from this one that maps them.
    /// </summary>
    public abstract class PelvatraGSO_DataContext : DbContext
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <param name="bLog">Logs the SQL that Entity Framework sends</param>
        protected PelvatraGSO_DataContext(string connectionString, bool bLog)
            : base(connectionString)
        {
            if (bLog)
                Database.Log = m => log.Debug(m);
        }

        public DbSet<OmegaMotorTable> omegamotors { get; set; }
        public DbSet<OmegaGSOTable> omegagsos { get; set; }
        public DbSet<OmegaContactTable> omegacontacts { get; set; }
        public DbSet<OmegaUserTable> omegausers { get; set; }
        public DbSet<OmegaLocationTable> omegalocations { get; set; }
        public DbSet<OmegaLocationPreferEngineTable> omegalocationpreferengines { get; set; }
        public DbSet<CommonConfigTable> commonconfigs { get; set; }
        public DbSet<OmegaUserEventTable> omegauserevents { get; set; }
        public DbSet<DbAuditLog> auditlogs { get; set; }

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

        /// <summary>
        /// Stores one batch of audit entries, not itself audited.
        /// </summary>
        public void SaveAuditLogs(List<DbAuditLog> auditLogs, Guid batchId)
        {
            foreach (DbAuditLog auditLog in auditLogs)
            {
                auditLog.batch_uuid = batchId;
                auditlogs.Add(auditLog);
            }

            base.SaveChanges();
        }
    }
}
