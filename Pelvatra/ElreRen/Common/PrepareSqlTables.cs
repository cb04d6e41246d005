/*
 * Adds a single check to the library's table preparer: it runs the base table creation, then
 * compares the returned columns with the data context model.
 */
using RalriTor;
using ElreRen.ADO;
using RalriTor.SQLITE;
using System.Collections.Generic;

namespace ElreRen.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        { }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);

            List<ColumnInfo> columnInfo;

            if (!CreateTable(out columnInfo, false, false))
                return false;

            // A null column list leaves nothing to compare, so that case counts as success; a
            // failed structure check returns false before the final true.
            if (columnInfo == null)
                return true;

            using (PelvatraOmega_DataContext dataContext = new PelvatraOmega_DataContext(connectionString, false))
                if (CheckTableStructure(dataContext, columnInfo) == false)
                    return false;

            return true;
        }
    }
}
