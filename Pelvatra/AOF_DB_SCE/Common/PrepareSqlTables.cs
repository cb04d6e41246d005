namespace AOF_DB_SCE.Common
{
    /// <summary>
    /// One table of the AOF database on SQL Server Compact: its name, its creation script and the
    /// data model type it is checked against. Nothing in this build runs these tables: SQL Server
    /// Compact 4.0 runs only on Windows with .NET Framework.
    /// </summary>
    public abstract class PrepareSqlTables
    {
        /// <param name="connectionString">The SQL Server Compact connection string</param>
        /// <param name="schema">The SQL schema aka user. Not used in SQL Server Compact</param>
        /// <param name="sqlTable">The SQL plain table name</param>
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
        {
        }

        /// <summary>
        /// Name of the data model type whose columns the table must have.
        /// </summary>
        public abstract string GetSchemaCheckObjectName();

        /// <summary>
        /// The statements that create the table and its indexes, run in order.
        /// </summary>
        protected abstract string[] GetCreationScript();
    }
}
