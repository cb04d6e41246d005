using System;
using System.Linq.Expressions;
using PelvatraCommon;
using PelvatraDbAudit;

namespace AAM_DAL
{
    public static partial class AAM_COPIA
    {
        /// <summary>
        /// A new context on the database that Initialize opened; the caller disposes it.
        /// </summary>
        public static AAM_DATA.AAM_DataContext GetDbContext()
        {
            return new AAM_DB_SQLITE.AAM_DataContext(connectionString, false);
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
        /// The settings that Initialize takes for a SQL Server database.
        /// </summary>
        public static string GetSqlServerJson(string sqlServer, string sqlDatabase, string logonOption, string sqlLogon, string sqlPassword, bool trustServerCertificate, bool encrypt, string schema = null)
        {
            return PelvatraOmega_DAL.PelvatraOmega_COPIA.GetSqlServerJson(sqlServer, sqlDatabase, logonOption, sqlLogon, sqlPassword, trustServerCertificate, encrypt, schema);
        }

        /// <summary>
        /// The settings that Initialize takes for a SQL Server Compact database file.
        /// </summary>
        public static string GetSqlServerCompactJson(string database, string schema = null)
        {
            return RalriTor.SQLITE.SqliteJson.GetJson(database, schema);
        }

        /// <summary>
        /// As GetDbContext(); the Alert Mechanism database keeps no audit log, so auditUser
        /// records nothing.
        /// </summary>
        public static AAM_DATA.AAM_DataContext GetDbContext(DbAuditUser auditUser)
        {
            return GetDbContext();
        }
    }
}
