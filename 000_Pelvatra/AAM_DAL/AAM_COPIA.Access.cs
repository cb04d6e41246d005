using System;
using System.Linq.Expressions;
using PelvatraCommon;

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
    }
}
