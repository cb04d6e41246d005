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
    }
}
