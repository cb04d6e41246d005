using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using PelvatraDbAudit;

namespace PelvatraCommon
{
    /// <summary>
    /// What the record header and the checksum of every table row are made of.
    /// </summary>
    internal static class RecordHelper
    {
        /// <summary>
        /// Who makes a change: the audit user (recorded as DOMAIN/user at its workstation), the
        /// machine account, or the user running this process.
        /// </summary>
        public static void GetOperator(DbAuditUser auditUser, bool bMachineAccount, out string user, out string domain, out string machine)
        {
            machine = Environment.MachineName;
            domain = Environment.UserDomainName;
            user = Environment.UserName;

            if (auditUser != null)
            {
                int i = (auditUser.user ?? string.Empty).IndexOf('/');
                domain = i >= 0 ? auditUser.user.Substring(0, i) : string.Empty;
                user = i >= 0 ? auditUser.user.Substring(i + 1) : auditUser.user;
                machine = auditUser.workstation ?? machine;
            }
            else if (bMachineAccount)
            {
                user = Environment.MachineName + "$";
            }
        }

        /// <summary>
        /// The first row of T in the context that matches, the context then disposed; null when
        /// none does, unless bThrowIfNotFound.
        /// </summary>
        public static T Get<T>(DbContext context, Expression<Func<T, bool>> predicate, bool bThrowIfNotFound) where T : class
        {
            using (context)
            {
                T row = context.Set<T>().Where(predicate).FirstOrDefault();
                if (row == null && bThrowIfNotFound)
                    throw new MyUserException("{0} not found: {1}", typeof(T).Name, predicate);
                return row;
            }
        }

        /// <summary>
        /// MD5 (32 hex digits) of a row's values: its own simple properties and those of its
        /// record_header except md5_checksum, by name. Row version, lock and related rows are not
        /// part of it.
        /// </summary>
        public static string CalculateCheckSum(object record)
        {
            StringBuilder text = new StringBuilder();
            AppendValues(text, string.Empty, record, "RowVersion");

            PropertyInfo header = record.GetType().GetProperty("record_header");
            object headerValue = header?.GetValue(record);
            if (headerValue != null)
                AppendValues(text, "record_header.", headerValue, "md5_checksum");

            using (MD5 md5 = MD5.Create())
            {
                return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(text.ToString())));
            }
        }

        /// <summary>
        /// Deletes every row of T, the context then disposed.
        /// </summary>
        public static void Clear<T>(DbContext context) where T : class
        {
            using (context)
            {
                context.Set<T>().RemoveRange(context.Set<T>().ToList());
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Adds a row and saves, the context then disposed. A row whose header was never stamped
        /// is stamped now, with its checksum.
        /// </summary>
        public static void Add<T>(DbContext context, T record) where T : class
        {
            using (context)
            {
                record_header header = record.GetType().GetProperty("record_header")?.GetValue(record) as record_header;
                if (header != null && header.create_time_utc == default(DateTime))
                {
                    header.Initialize(true);
                    header.md5_checksum = CalculateCheckSum(record);
                }
                context.Set<T>().Add(record);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes the rows of T that match, the context then disposed.
        /// </summary>
        public static void Delete<T>(DbContext context, Expression<Func<T, bool>> predicate) where T : class
        {
            using (context)
            {
                context.Set<T>().RemoveRange(context.Set<T>().Where(predicate).ToList());
                context.SaveChanges();
            }
        }

        /// <summary>
        /// The rows of T that match (all with no predicate), read before the context is disposed.
        /// </summary>
        public static List<T> Query<T>(DbContext context, Expression<Func<T, bool>> predicate) where T : class
        {
            using (context)
            {
                return predicate == null ? context.Set<T>().ToList() : context.Set<T>().Where(predicate).ToList();
            }
        }

        /// <summary>
        /// Changes every row of T that matches through fnUpdate, stamps it as modified with its new
        /// checksum and saves, the context then disposed.
        /// </summary>
        public static void Update<TContext, T>(TContext context, Action<TContext, T> fnUpdate, Expression<Func<T, bool>> predicate) where TContext : DbContext where T : class
        {
            using (context)
            {
                foreach (T record in context.Set<T>().Where(predicate).ToList())
                {
                    fnUpdate(context, record);
                    record_header header = record.GetType().GetProperty("record_header")?.GetValue(record) as record_header;
                    if (header != null)
                    {
                        header.Initialize();
                        header.md5_checksum = CalculateCheckSum(record);
                    }
                }
                context.SaveChanges();
            }
        }

        private static void AppendValues(StringBuilder text, string prefix, object obj, string excluded)
        {
            foreach (PropertyInfo p in obj.GetType().GetProperties().Where(m => m.GetIndexParameters().Length == 0).OrderBy(m => m.Name, StringComparer.Ordinal))
            {
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (p.Name == excluded || !(t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Guid) || t == typeof(DateTime) || t == typeof(decimal)))
                    continue;

                object value = p.GetValue(obj);
                string s = value is DateTime ? ((DateTime)value).ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
                text.Append(prefix).Append(p.Name).Append('=').Append(s).Append('\n');
            }
        }
    }
}
