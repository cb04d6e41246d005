/*
 * Adds a table test to the SQLite preparation base: it reports progress, creates the table, and
 * then compares the returned columns against the data context's model.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

using RalriTor;
using RalriTor.SQLITE;
using PelvatraComplianceAutomator_DATA;

namespace SydaLin.Common
{
   public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
   {
      #region Methods.Private.Constructors

      public PrepareSqlTables(string connectionString, string schema, string sqlTable)
         : base(connectionString, schema, sqlTable)
      {
      }

      #endregion

      #region Methods

      public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
      {
         if (null != updateProgressMessage)
         {
            // The callback is optional, and a null callback only skips the message.
            updateProgressMessage("Prepared SQL table: " + FullSqlTable);
         }

         List<ColumnInfo> columnInfos;
         // If CreateTable fails, the test returns false before any data context is opened.
         if (!CreateTable(out columnInfos, false, false))
            return false;

         // When there is no column list, nothing can be compared, so the table counts as ready.
         if (null != columnInfos)
         {
            // The context is disposed as soon as the structure check returns.
            using (PelvatraComplianceAutomator_DataContext dbContext = new PelvatraComplianceAutomator_DataContext(connectionString, false))
            {
               return CheckTableStructure(dbContext, columnInfos);
            }
         }
         else
            return true;
      }

      #endregion
   }
}
