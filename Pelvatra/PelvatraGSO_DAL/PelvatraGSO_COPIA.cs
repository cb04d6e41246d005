using System;
using System.Collections.Generic;
using System.Linq;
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
            connectionString = RalriTor.SQLITE.SqliteJson.Connect(json, extra);
            return connectionString != null;
        }

        /// <summary>
        /// Creates each missing table of the database and checks each existing one against the data
        /// model. Stops at the first table that fails.
        /// </summary>
        public static bool CheckDatabase()
        {
            foreach (PelvatraGSO_DB_SQLITE.Common.PrepareSqlTables table in GetTables())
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
        /// CheckDatabase for the table of T alone. With bThrowOnError a failure throws.
        /// </summary>
        public static bool CheckObjectDB<T>(bool bThrowOnError = false)
        {
            PelvatraGSO_DB_SQLITE.Common.PrepareSqlTables table = GetTables().First(m => m.GetSchemaCheckObjectName() == typeof(T).Name);
            if (table.TestSqlTable(updateProgressMessage))
                return true;
            if (bThrowOnError)
                throw new MyUserException("Failed to create table '{0}'", table.FullSqlTable);
            log.ErrorFormat("Failed to create table '{0}'", table.FullSqlTable);
            return false;
        }

        private static PelvatraGSO_DB_SQLITE.Common.PrepareSqlTables[] GetTables()
        {
            return new PelvatraGSO_DB_SQLITE.Common.PrepareSqlTables[]
            {
                new PrepareOmegaMotorTable(connectionString),
                new PrepareOmegaUserTable(connectionString),
                new PrepareOmegaLocationTable(connectionString),
                new PrepareOmegaLocationPreferEngineTable(connectionString),
                new PrepareCommonConfigTable(connectionString),
                new PrepareOmegaUserEventTable(connectionString),
                new PrepareDbAuditLogTable(connectionString),
                new PrepareOmegaGSOTable(connectionString),
                new PrepareOmegaContactTable(connectionString)
            };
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

        /// <summary>
        /// Deletes every row of T.
        /// </summary>
        public static void ClearObjectDB<T>() where T : class
        {
            RecordHelper.Clear<T>(GetDbContext());
        }

        /// <summary>
        /// Adds a row and saves; a new row's header is stamped.
        /// </summary>
        public static void Add<T>(T record) where T : class
        {
            RecordHelper.Add(GetDbContext(), record);
        }

        public static void Delete<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            RecordHelper.Delete(GetDbContext(), predicate);
        }

        /// <summary>
        /// The rows of T that match, all with no predicate.
        /// </summary>
        public static List<T> Query<T>(Expression<Func<T, bool>> predicate = null) where T : class
        {
            return RecordHelper.Query(GetDbContext(), predicate);
        }

        /// <summary>
        /// Changes every row of T that matches through fnUpdate and saves, each stamped as
        /// modified.
        /// </summary>
        public static void Update<T>(Action<PelvatraGSO_DATA.PelvatraGSO_DataContext, T> fnUpdate, Expression<Func<T, bool>> predicate) where T : class
        {
            RecordHelper.Update(GetDbContext(), fnUpdate, predicate);
        }

        public static void Update(Action<PelvatraGSO_DATA.PelvatraGSO_DataContext, PelvatraGSO_DATA.Models.OmegaMotorTable> fnUpdate,
            Expression<Func<PelvatraGSO_DATA.Models.OmegaMotorTable, bool>> predicate)
        {
            Update<PelvatraGSO_DATA.Models.OmegaMotorTable>(fnUpdate, predicate);
        }

        /// <summary>
        /// The settings that Initialize takes for a SQLite database file.
        /// </summary>
        public static string GetSqliteJson(string database, string schema = null)
        {
            return RalriTor.SQLITE.SqliteJson.GetJson(database, schema);
        }

        /// <summary>
        /// The settings that Initialize takes for a SQL Server database.
        /// </summary>
        public static string GetSqlServerJson(string sqlServer, string sqlDatabase, string logonOption, string sqlLogon, string sqlPassword, bool trustServerCertificate, bool encrypt, string schema = null)
        {
            return PelvatraOmega_DAL.PelvatraOmega_COPIA.GetSqlServerJson(sqlServer, sqlDatabase, logonOption, sqlLogon, sqlPassword, trustServerCertificate, encrypt, schema);
        }

        /// <summary>
        /// The settings that Initialize takes for a SQL Server Compact database file.
        /// </summary>
        public static string GetSqlServerCompactJson(string database, string schema = null)
        {
            return RalriTor.SQLITE.SqliteJson.GetJson(database, schema);
        }
    }
}
