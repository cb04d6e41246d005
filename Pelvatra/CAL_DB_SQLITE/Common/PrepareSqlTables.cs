/*
 * Adds to the SQLite table-preparation base a check that reports progress, lets the base create or
 * inspect the table, and compares the returned column list against the data context.
 */
using System.Collections.Generic;

using RalriTor;

using CAL_DATA;

namespace CAL_DB_SQLITE.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        {
        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
                updateProgressMessage($"Prepared SQL table: {FullSqlTable}");

            // Failure from CreateTable returns false; success with no column list returns true
            // without a structure check.
            if (CreateTable(out List<ColumnInfo> columnInfo, false, false))
            {
                if (columnInfo != null)
                {
                    using (CAL_DataContext cal = new CAL_DataContext(connectionString, false))
                    {
                        return CheckTableStructure(cal, columnInfo);
                    }
                }
                return true;
            }
            return false;
        }
    }
}
