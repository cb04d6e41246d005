/*
 * Adds a test step to the SQLite table preparer. The step reports progress, calls CreateTable, and
 * checks any returned column list against a PelvatraOmegaforSQLServer_DataContext.
 */
using RalriTor;

namespace SolroZa.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable) { }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // The progress callback is optional, and null skips reporting.
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + this.FullSqlTable);
            }

            if (!this.CreateTable(out System.Collections.Generic.List<ColumnInfo> columns, false, false))
            {
                // A failed CreateTable ends the test without a structure check.
                return false;
            }

            if (columns != null)
            {
                // The context is opened only for this check and is disposed afterwards.
                using (var dbContext = new PelvatraOmegaforSQLServer_DataContext(connectionString, false))
                {
                    return this.CheckTableStructure(dbContext, columns);
                }
            }
            else
            {
                // A null column list leaves nothing to compare, so it counts as success.
                return true;
            }
        }
    }
}
