using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PelvatraCommon;
using PelvatraDbAudit;
using PelvatraOmega_DATA;
using PelvatraOmega_DATA.Models;

namespace PelvatraOmega_DAL
{
    public static partial class PelvatraOmega_COPIA
    {
        /// <summary>
        /// Adds a rule, its header stamped by the audit user, and saves. Returns the number of
        /// rows written.
        /// </summary>
        public static int Add<T>(PelvatraOmega_DataContext context, T record, DbAuditUser auditUser) where T : OmegaSDKRuleTableBase
        {
            Stamp(record, auditUser, true);
            context.Set<T>().Add(record);
            return context.SaveChanges();
        }

        /// <summary>
        /// Changes the first rule of type T that matches (every one with bAll) through
        /// fnUpdate, stamps its header and saves. Returns the number of rows written, 0 when none
        /// matches.
        /// </summary>
        public static int Update<T>(PelvatraOmega_DataContext context, Action<PelvatraOmega_DataContext, T> fnUpdate, Expression<Func<T, bool>> where, DbAuditUser auditUser, bool bAll) where T : OmegaSDKRuleTableBase
        {
            return Update(context, context.Set<T>().Where(where), fnUpdate, auditUser, bAll);
        }

        /// <summary>
        /// As Update&lt;T&gt;, for a T stored in the set of its base type TBase.
        /// </summary>
        public static int Update<T, TBase>(PelvatraOmega_DataContext context, Action<PelvatraOmega_DataContext, T> fnUpdate, Expression<Func<T, bool>> where, DbAuditUser auditUser, bool bAll) where T : class, TBase where TBase : OmegaSDKRuleTableBase
        {
            return Update(context, context.Set<TBase>().OfType<T>().Where(where), fnUpdate, auditUser, bAll);
        }

        private static int Update<T>(PelvatraOmega_DataContext context, IQueryable<T> query, Action<PelvatraOmega_DataContext, T> fnUpdate, DbAuditUser auditUser, bool bAll) where T : OmegaSDKRuleTableBase
        {
            List<T> records = bAll ? query.ToList() : query.Take(1).ToList();
            if (records.Count == 0)
                return 0;
            foreach (T record in records)
            {
                fnUpdate(context, record);
                Stamp(record, auditUser, false);
            }
            return context.SaveChanges();
        }

        private static void Stamp(OmegaSDKRuleTableBase record, DbAuditUser auditUser, bool bNew)
        {
            record.record_header.Initialize(bNew, auditUser);
            record.record_header.md5_checksum = RecordHelper.CalculateCheckSum(record);
        }
    }
}
