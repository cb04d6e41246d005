/*
 * Extends the SQLite base preparer with a test routine. The routine reports progress and runs the
 * base table creation. If creation yields column information, it then checks the table structure
 * through a data context.
 */
using System.Collections.Generic;
using AOF_DATA;
using AOF_DATA.Models;
using RalriTor;
using AOF_DB_SQLITE.ADO;
using log4net;
using AOF_DB_SQLITE.Common;
using System.Data.Entity;

namespace AOF_DB_SQLITE.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        #region constructors

        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// Returns false when creation fails. Otherwise it returns the structure check's result, or
        /// true when no column information came back.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // The progress callback is optional; a null callback is skipped.
            if (updateProgressMessage != null)
                updateProgressMessage($"Prepared SQL table: {FullSqlTable}" );

            List<ColumnInfo> columnInfos;
            if (CreateTable(out columnInfos, false, false) == false)
                return false;

            bool ret;
            if (columnInfos != null)
            {
                // The data context is opened only for the structure check and is disposed as soon
                // as the check returns.
                using (AOF_DataContext dbContext = new AOF_DataContext(connectionString, false))
                {
                    ret = CheckTableStructure(dbContext,  columnInfos);
                }
            }
            else
                return true;

            return ret;
        }

        #endregion
    }
}
