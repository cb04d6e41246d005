using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Data.SqlClient;
using PelvatraCommon;

// Built into CalneNia, its only user: the ADO parts in Pelvatra import RalriTor beside their own
// PrepareSqlTables, and would find two.
namespace RalriTor
{
    /// <summary>
    /// One table of a database of any SQL type.
    /// </summary>
    public abstract class PrepareSqlTables
    {
        /// <summary>
        /// The table with its schema, e.g. dbo.VALNEVO_OMEGA_ENGINE.
        /// </summary>
        public abstract string FullSqlTable { get; }

        /// <summary>
        /// Whether the table exists: in the schema on SQL Server, in the database file otherwise.
        /// </summary>
        public static bool CheckTableExist(SQLType sqlType, string connectionString, string schema, string table)
        {
            DbConnection connection = sqlType == SQLType.SQLSERVER ? new SqlConnection(connectionString) : new SQLiteConnection(connectionString);
            using (connection)
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sqlType == SQLType.SQLSERVER
                    ? "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = @schema AND TABLE_NAME = @table"
                    : "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @table";
                AddParameter(command, "@table", table);
                if (sqlType == SQLType.SQLSERVER)
                    AddParameter(command, "@schema", schema);

                connection.Open();
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        private static void AddParameter(DbCommand command, string name, string value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }
    }
}
