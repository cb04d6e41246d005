/*
 * Adds a table check on top of the SQLite preparation base. It calls CreateTable, then passes any
 * reported columns to CheckTableStructure together with a data context.
 */
using RalriTor;
using System.Collections.Generic;

namespace DraleBex.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        {

        }
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null) updateProgressMessage($"Prepared SQL table: {FullSqlTable}");

            // If CreateTable fails, the check returns false. A null column list leaves nothing to
            // compare, so the table counts as ready.
            if (CreateTable(out List<RalriTor.ColumnInfo> columns, false, false))
            {
                if (columns != null)
                {
                    // The context opens on the same connection string and is disposed once
                    // CheckTableStructure returns.
                    using (PelvatraOmegaforOracle_DataContext context = new PelvatraOmegaforOracle_DataContext(connectionString, false))
                    {
                        return CheckTableStructure(context, columns);
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
