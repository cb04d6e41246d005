using System.Collections.Generic;
using RalriTor;

namespace AAM_DB_SQLITE.Common
    {
    /// <summary>
    /// Prepares everything about the ValneVo Agent Monitor tables hosted by a SQLITE database
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
        {
        /// <summary>
        /// The public constructor
        /// </summary>
        /// <param name="connectionString">The SQL server connection string</param>
        /// <param name="schema">The SQL schema aka user. Not used in SQLITE</param>
        /// <param name="sqlTable">The SQL plain table name</param>
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
            {
            }

        //*****************************************************************************************************************
        /// <summary>
        /// Verifies that the SQL table exists and has the right creation statement.
        /// If not, it creates the table again.
        /// </summary>
        /// <param name="updateProgressMessage">The Callback method to call to display messages</param>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
            {
            // Report
            updateProgressMessage?.Invoke("Prepared SQL table: " + FullSqlTable);

            // Make sure the table exists
            if (!CreateTable(out List<ColumnInfo> columns, false, false))
                return false;

            // Check column structure if the table exists
            if (columns == null)
                return true;
            using AAM_DataContext context = new(connectionString, false);
            // A null columns list ends the check early, and the method returns true without
            // opening a context. Otherwise the result of the column check is returned. The context
            // is disposed when the method ends, because it is declared with using.
            return CheckTableStructure(context, columns);
            }
        }
    }
