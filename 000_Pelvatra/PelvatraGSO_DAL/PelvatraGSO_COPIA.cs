using System;
using System.Linq.Expressions;
using System.Reflection;
using log4net;
using PelvatraCommon;
using PelvatraDbAudit;
using PelvatraGSO_DB_SQLITE.ADO;
using RalriTor;

namespace PelvatraGSO_DAL
{
    public enum PelvatraGSO_DBType
    {
        MsSQLServer,
        MS_SQLCE,
        SQLite
    }

    /// <summary>
    /// Data layer of the Pelvatra GSO database (in the Lite edition a part of AAM.db).
    /// </summary>
    public static class PelvatraGSO_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string connectionString;
        private static UpdateProgressMessage updateProgressMessage;

        /// <summary>
        /// Opens the database that json names once, which creates a missing SQLite file. Returns false
        /// when that fails; only SQLite is served. extra holds further connection string keywords.
        /// updateProgressMessage, when given, is told each table that CheckDatabase prepares.
        /// </summary>
        public static bool Initialize(PelvatraGSO_DBType dbType, string json, string extra, UpdateProgressMessage updateProgressMessage = null)
        {
            PelvatraGSO_COPIA.updateProgressMessage = updateProgressMessage;
            connectionString = null;
            if (dbType != PelvatraGSO_DBType.SQLite)
            {
                log.ErrorFormat("Only SQLite is served for the Pelvatra GSO database, not {0}", dbType);
                return false;
            }
            connectionString = RalriTor.SQLITE.SqliteJson.Connect(json, extra, true);
            return connectionString != null;
        }

        /// <summary>
        /// Creates each missing table of the database and checks each existing one against the data
        /// model. Stops at the first table that fails.
        /// </summary>
        public static bool CheckDatabase()
        {
            PelvatraGSO_DB_SQLITE.Common.PrepareSqlTables[] tables =
            {
                new PrepareOmegaMotorTable(connectionString),
                new PrepareOmegaUserTable(connectionString),
                new PrepareOmegaLocationTable(connectionString),
                new PrepareOmegaLocationPreferEngineTable(connectionString),
                new PrepareCommonConfigTable(connectionString),
                new PrepareOmegaUserEventTable(connectionString),
                new PrepareDbAuditLogTable(connectionString),
                new PrepareOmegaContactTable(connectionString)
            };
            foreach (PelvatraGSO_DB_SQLITE.Common.PrepareSqlTables table in tables)
            {
                if (!table.TestSqlTable(updateProgressMessage))
                {
                    log.ErrorFormat("Failed to create table '{0}'", table.FullSqlTable);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A new context on the database that Initialize opened; the caller disposes it.
        /// </summary>
        public static PelvatraGSO_DATA.PelvatraGSO_DataContext GetDbContext()
        {
            return new PelvatraGSO_DB_SQLITE.PelvatraGSO_DataContext(connectionString, false);
        }

        /// <summary>
        /// As GetDbContext(), recording what is saved for auditUser (null records nothing).
        /// </summary>
        public static PelvatraGSO_DATA.PelvatraGSO_DataContext GetDbContext(DbAuditUser auditUser)
        {
            PelvatraGSO_DATA.PelvatraGSO_DataContext context = GetDbContext();
            context.AuditUser = auditUser;
            return context;
        }

        public static string GetConnectionString()
        {
            return connectionString;
        }

        /// <summary>
        /// The first row of T that matches; null when none does, unless bThrowIfNotFound.
        /// </summary>
        public static T Get<T>(Expression<Func<T, bool>> predicate, bool bThrowIfNotFound = false) where T : class
        {
            return RecordHelper.Get(GetDbContext(), predicate, bThrowIfNotFound);
        }
    }
}
