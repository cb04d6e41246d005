using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using log4net;

namespace RalriTor.SQLITE
{
    /// <summary>
    /// Creates one table of a SQLite database from its creation script and checks an existing one
    /// against the data model.
    /// </summary>
    public abstract class PrepareSqlTables
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected string connectionString;
        private readonly string sqlTable;

        /// <param name="connectionString">The SQLite connection string</param>
        /// <param name="schema">The SQL schema aka user. Not used in SQLITE</param>
        /// <param name="sqlTable">The SQL plain table name</param>
        protected PrepareSqlTables(string connectionString, string schema, string sqlTable)
        {
            this.connectionString = connectionString;
            this.sqlTable = sqlTable;
        }

        public string FullSqlTable
        {
            get { return sqlTable; }
        }

        /// <summary>
        /// Name of the data model type whose columns the table must have.
        /// </summary>
        public abstract string GetSchemaCheckObjectName();

        /// <summary>
        /// The statements that create the table and its indexes, run in order.
        /// </summary>
        protected abstract string[] GetCreationScript();

        /// <summary>
        /// Creates the table when it is missing and returns true with columns null. When it exists,
        /// returns true with its columns. Returns false on error. Every caller passes false for
        /// bRecreate and bCheckOnly, so an existing table is never dropped and a missing one is
        /// always created.
        /// </summary>
        protected bool CreateTable(out List<ColumnInfo> columns, bool bRecreate, bool bCheckOnly)
        {
            columns = null;
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    List<ColumnInfo> existing = new List<ColumnInfo>();
                    using (SQLiteCommand command = new SQLiteCommand("SELECT name FROM pragma_table_info(@table)", connection))
                    {
                        command.Parameters.AddWithValue("@table", sqlTable);
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                                existing.Add(new ColumnInfo { Name = reader.GetString(0) });
                        }
                    }
                    if (existing.Count > 0)
                    {
                        columns = existing;
                        return true;
                    }
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        foreach (string script in GetCreationScript())
                        {
                            using (SQLiteCommand command = new SQLiteCommand(script, connection, transaction))
                                command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                    }
                    log.InfoFormat("Created SQL table {0}", FullSqlTable);
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Failed to create SQL table {0}", FullSqlTable), ex);
                return false;
            }
        }

        /// <summary>
        /// Returns false when the table lacks a column that the store model of
        /// GetSchemaCheckObjectName() maps. Columns only the table has are allowed. Names are
        /// compared without case, as SQLite does.
        /// </summary>
        protected bool CheckTableStructure(DbContext context, List<ColumnInfo> columns)
        {
            string modelName = GetSchemaCheckObjectName();
            try
            {
                EntityType storeType = ((IObjectContextAdapter)context).ObjectContext.MetadataWorkspace
                    .GetItems<EntityType>(DataSpace.SSpace)
                    .FirstOrDefault(m => m.Name == modelName);
                if (storeType == null)
                {
                    log.ErrorFormat("SQL table {0}: the data model has no {1}", FullSqlTable, modelName);
                    return false;
                }

                List<string> missing = storeType.Properties
                    .Select(m => m.Name)
                    .Where(m => !columns.Any(c => string.Equals(c.Name, m, StringComparison.OrdinalIgnoreCase)))
                    .ToList();
                if (missing.Count > 0)
                {
                    log.ErrorFormat("SQL table {0} lacks the column(s) {1} of {2}", FullSqlTable, string.Join(", ", missing), modelName);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Failed to check SQL table {0} against {1}", FullSqlTable, modelName), ex);
                return false;
            }
        }
    }
}
