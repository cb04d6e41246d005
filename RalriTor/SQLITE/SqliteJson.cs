using System;
using System.Data.SQLite;
using System.Reflection;
using System.Text.Json;
using log4net;

namespace RalriTor.SQLITE
{
    /// <summary>
    /// The JSON settings of a SQLite database that the data layers take in Initialize, and the
    /// connection string made from them.
    /// </summary>
    public static class SqliteJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <param name="database">Path of the database file</param>
        /// <param name="schema">The SQL schema aka user. Not used in SQLITE</param>
        public static string GetJson(string database, string schema)
        {
            return JsonSerializer.Serialize(new { SqlDatabase = database, SqlSchema = schema });
        }

        /// <summary>
        /// Opens the database once, which creates a missing file, and returns its connection string;
        /// null when it cannot be opened.
        /// </summary>
        public static string Connect(string json, string extra)
        {
            try
            {
                string connectionString = GetConnectionString(json, extra);
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                    connection.Open();
                return connectionString;
            }
            catch (Exception ex)
            {
                log.Error("Failed to open the SQLite database " + json, ex);
                return null;
            }
        }

        /// <summary>
        /// Guids are stored as text and dates in one ISO 8601 format; foreign keys are enforced, so
        /// the scripts' ON DELETE CASCADE removes child rows. extra, when given, is appended
        /// as further connection string keywords.
        /// </summary>
        private static string GetConnectionString(string json, string extra)
        {
            using (JsonDocument settings = JsonDocument.Parse(json))
            {
                SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder
                {
                    DataSource = settings.RootElement.GetProperty("SqlDatabase").GetString(),
                    BinaryGUID = false,
                    DateTimeFormat = SQLiteDateFormats.ISO8601,
                    ForeignKeys = true
                };
                builder["DateTimeFormatString"] = "yyyy-MM-dd HH:mm:ss.fffffff";
                string connectionString = builder.ConnectionString;
                if (!string.IsNullOrEmpty(extra))
                    connectionString += ";" + extra;
                return connectionString;
            }
        }
    }
}
