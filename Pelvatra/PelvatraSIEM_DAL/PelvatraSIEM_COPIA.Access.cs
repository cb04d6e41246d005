using System;
using System.Linq.Expressions;
using PelvatraCommon;

namespace PelvatraSIEM_DAL
{
    public static partial class PelvatraSIEM_COPIA
    {
        private static PelvatraSIEM_DBType dbType;

        /// <summary>
        /// A new context on the database that Initialize opened; the caller disposes it.
        /// </summary>
        public static PelvatraSIEM_DATA.PelvatraSIEM_DataContext GetDbContext()
        {
            return new SolvaTia.PelvatraSIEM_DataContext(connectionString, false);
        }

        public static string GetConnectionString()
        {
            return connectionString;
        }

        /// <summary>
        /// The PelvatraSIEM_DBType that Initialize was given, as a number.
        /// </summary>
        public static int GetDBType()
        {
            return (int)dbType;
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

        /// <summary>
        /// The settings that Initialize takes for a SQL Server Compact database file.
        /// </summary>
        public static string GetSqlServerCompactJson(string database, string schema = null)
        {
            return RalriTor.SQLITE.SqliteJson.GetJson(database, schema);
        }
    }
}
