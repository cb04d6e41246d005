using RalriTor;
using System;
using System.Collections.Generic;

namespace SolvaTia.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }

        #region Check Tables
        /// <summary>
        /// Returns false when the table cannot be created; otherwise returns the result of column
        /// verification, or true when there is nothing to verify.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // tell the user what we are doing
            if (updateProgressMessage != null)
                updateProgressMessage(String.Format("Prepared SQL table: {0}", this.FullSqlTable));

            // create the table if required
            List<ColumnInfo> columns;
            // A null columns list means no structure check is needed, so the method
            // succeeds without opening a data context.
            if (!CreateTable(out columns, false, false))
                return false;

            // schema verification
            if (columns != null)
                using (var sqlContext = new PelvatraSIEM_DataContext(connectionString, false))
                    return CheckTableStructure(sqlContext, columns);
            else
                return true;
        }
        #endregion

    }
}
