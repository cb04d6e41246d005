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
    }
}
