/*
 * Runs the base table creation and then checks the returned columns against a fresh data context.
 */
using System.Collections.Generic;
using System.Data.Entity;
using RalriTor;
using RalriTor.SQLITE;

namespace SelsaTec.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        {
        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            updateProgressMessage?.Invoke($"Prepared SQL table: {FullSqlTable}");
            List<ColumnInfo> colList;
            // A failed creation stops here with false. A null column list returns true and skips
            // the structure check.
            if (!CreateTable(out colList, false, false))
                return false;
            if (colList == null)
                return true;
            // The data context is disposed as soon as the check returns.
            using (var dataContext = new PelvatraOmegaforActiveDirectory_DataContext(connectionString, false))
                return CheckTableStructure(dataContext, colList);
        }
    }
}
