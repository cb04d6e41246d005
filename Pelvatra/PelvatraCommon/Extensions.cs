using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;

namespace PelvatraCommon
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Messages only: the exception's message followed by those of its inner exceptions.
        /// </summary>
        public static string ExceptionSimpleToString(this Exception ex)
        {
            if (ex == null)
                return string.Empty;

            List<string> messages = new List<string>();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (messages.IndexOf(e.Message) < 0)
                    messages.Add(e.Message);
            }

            return string.Join(" ---> ", messages);
        }

        /// <summary>
        /// Type and message of the exception and of every inner exception, one per line, with the
        /// validation errors of an Entity Framework save. The stack trace is not included.
        /// </summary>
        public static string ExceptionToString(this Exception ex)
        {
            if (ex == null)
                return string.Empty;

            List<string> lines = new List<string>();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                lines.Add(string.Format("[{0}] {1}", e.GetType().FullName, e.Message));

                if (e is DbEntityValidationException)
                {
                    foreach (DbEntityValidationResult result in ((DbEntityValidationException)e).EntityValidationErrors)
                    {
                        foreach (DbValidationError error in result.ValidationErrors)
                            lines.Add(string.Format("    {0}.{1}: {2}", result.Entry.Entity.GetType().Name, error.PropertyName, error.ErrorMessage));
                    }
                }

                if (e is AggregateException)
                {
                    foreach (Exception inner in ((AggregateException)e).InnerExceptions.Skip(1))
                        lines.Add(inner.ExceptionToString());
                }
            }

            return string.Join(Environment.NewLine, lines);
        }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The enum member with the given value, or defaultValue when the enum has no such member.
        /// </summary>
        public static TEnum Int2Enum<TEnum>(this int value, TEnum defaultValue) where TEnum : struct, Enum
        {
            if (Enum.IsDefined(typeof(TEnum), value))
                return (TEnum)Enum.ToObject(typeof(TEnum), value);

            return defaultValue;
        }

        /// <summary>
        /// The enum member with the given value, else the enum's default.
        /// </summary>
        public static TEnum Int2Enum<TEnum>(this int value) where TEnum : struct, Enum
        {
            return value.Int2Enum(default(TEnum));
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Whether an operating system name (e.g. "Microsoft Windows 10 Pro") is not a server's.
        /// </summary>
        public static bool IsWorkstation(this string osName)
        {
            return osName.IndexOf("Server", StringComparison.OrdinalIgnoreCase) < 0;
        }
    }
}
