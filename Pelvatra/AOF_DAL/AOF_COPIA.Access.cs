using System;
using System.Linq.Expressions;
using PelvatraCommon;

namespace AOF_DAL
{
    public static partial class AOF_COPIA
    {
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
    }
}
