/*
 * Gives the SQLite table preparers one check: report progress, then create the table or compare
 * its columns with the SQLite Entity Framework context's model.
 */
using System.Collections.Generic;
using RalriTor;

namespace PelvatraGSO_DB_SQLITE.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        {
        }

        /// <summary>
        /// Creates the table when it is missing, otherwise checks its columns against the model.
        /// Returns false when either fails.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
                updateProgressMessage($"Prepared SQL table: {FullSqlTable}");

            // When CreateTable succeeds and returns column info, those columns are checked against
            // a fresh SQLite context with SQL logging off; success without column info returns
            // true at once, and failure returns false.
            if (CreateTable(out List<ColumnInfo> columnInfo, false, false))
            {
                if (columnInfo != null)
                {
                    using (PelvatraGSO_DataContext gso = new PelvatraGSO_DataContext(connectionString, false))
                    {
                        return CheckTableStructure(gso, columnInfo);
                    }
                }
                return true;
            }
            return false;
        }
    }
}
