using System;
using System.Linq.Expressions;
using Newtonsoft.Json;
using PelvatraCommon;
using PelvatraDbAudit;
using System.Collections.Generic;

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

        /// <summary>
        /// Deletes every row of T.
        /// </summary>
        public static void ClearObjectDB<T>() where T : class
        {
            RecordHelper.Clear<T>(GetDbContext());
        }

        /// <summary>
        /// Adds a row and saves; a new row's header is stamped.
        /// </summary>
        public static void Add<T>(T record) where T : class
        {
            RecordHelper.Add(GetDbContext(), record);
        }

        public static void Delete<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            RecordHelper.Delete(GetDbContext(), predicate);
        }

        /// <summary>
        /// The rows of T that match, all with no predicate.
        /// </summary>
        public static List<T> Query<T>(Expression<Func<T, bool>> predicate = null) where T : class
        {
            return RecordHelper.Query(GetDbContext(), predicate);
        }

        /// <summary>
        /// The settings that Initialize takes for a SQL Server Compact database file.
        /// </summary>
        public static string GetSqlServerCompactJson(string database, string schema = null)
        {
            return RalriTor.SQLITE.SqliteJson.GetJson(database, schema);
        }
    }
}
