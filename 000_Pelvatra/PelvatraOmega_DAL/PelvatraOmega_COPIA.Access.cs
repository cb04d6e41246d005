using System;
using System.Linq.Expressions;
using Newtonsoft.Json;
using PelvatraCommon;
using PelvatraDbAudit;

namespace PelvatraOmega_DAL
{
    public static partial class PelvatraOmega_COPIA
    {
        /// <summary>
        /// A new context on the database that Initialize opened; the caller disposes it.
        /// </summary>
        public static PelvatraOmega_DATA.PelvatraOmega_DataContext GetDbContext()
        {
            return new ElreRen.PelvatraOmega_DataContext(connectionString, false);
        }

        /// <summary>
        /// As GetDbContext(), recording what is saved for auditUser (null records nothing).
        /// </summary>
        public static PelvatraOmega_DATA.PelvatraOmega_DataContext GetDbContext(DbAuditUser auditUser)
        {
            PelvatraOmega_DATA.PelvatraOmega_DataContext context = GetDbContext();
            context.AuditUser = auditUser;
            return context;
        }

        /// <summary>
        /// The settings that Initialize takes for a SQL Server database (logonOption is the
        /// Authentication keyword, e.g. "Active Directory Password").
        /// </summary>
        public static string GetSqlServerJson(string sqlServer, string sqlDatabase, string logonOption, string sqlLogon, string sqlPassword, bool trustServerCertificate, bool encrypt, string schema = null)
        {
            return JsonConvert.SerializeObject(new
            {
                SqlServer = sqlServer,
                SqlDatabase = sqlDatabase,
                SqlLogonOption = logonOption,
                SqlLogon = sqlLogon,
                SqlPassword = sqlPassword,
                TrustServerCertificate = trustServerCertificate,
                Encrypt = encrypt,
                SqlSchema = schema
            });
        }

        public static string GetConnectionString()
        {
            return connectionString;
        }

        /// <summary>
        /// The first row of T that matches; null when none does, unless bThrowIfNotFound.
        /// </summary>
        public static T Get<T>(Expression<Func<T, bool>> predicate, bool bThrowIfNotFound = false) where T : class
        {
            return RecordHelper.Get(GetDbContext(), predicate, bThrowIfNotFound);
        }
    }
}
