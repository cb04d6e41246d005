using RalriTor;
using RalriTor.SQLITE;
using PelvatraAtlas_DATA;
using System.Collections.Generic;
using System.Data.Entity;

namespace FenleRo.Common
{
    /// <summary>
    /// Base class for SQLITE methods associated with preparing the cache table
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="connectionString">Database connection string</param>
        /// <param name="schema">SQL schema containing the table</param>
        /// <param name="sqlTable">SQL table to prepare</param>
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        { }

        /// <summary>
        /// Tests the table
        /// </summary>
        /// <param name="updateProgressMessage">Update process message</param>
        /// <returns>Returns true if successful</returns>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // The progress callback is optional; a null delegate simply skips reporting.
            if (updateProgressMessage != null)
                updateProgressMessage($"Prepared SQL table: {this.FullSqlTable}");

            List<ColumnInfo> columnInfos;
            // On failure, returns false at once without checking the structure.
            if (!this.CreateTable(out columnInfos, false, false))
                return false;

            // Column info may come back null, and then the structure check is skipped and the
            // table counts as valid.
            if (columnInfos != null)
            {
                // A context is opened only for the structure check and disposed right after it.
                using (PelvatraAtlas_DataContext context = new PelvatraAtlas_DataContext(this.connectionString, false))
                {
                    return this.CheckTableStructure(context, columnInfos);
                }
            }

            // Reached when creation succeeded and no column info was returned to compare.
            return true;
        }
    }
}
