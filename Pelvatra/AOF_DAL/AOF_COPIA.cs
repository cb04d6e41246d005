using System.Reflection;
using AOF_DB_SQLITE.ADO;
using log4net;
using RalriTor;

namespace AOF_DAL
{
    public enum AOF_DBType
    {
        SQLSERVER,
        SQLSERVERCOMPACT,
        SQLITE
    }

    /// <summary>
    /// Data layer of the Pelvatra Forecaster database.
    /// </summary>
    public static partial class AOF_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string connectionString;
        private static UpdateProgressMessage updateProgressMessage;

        /// <summary>
        /// The settings that Initialize takes for a SQLite database file.
        /// </summary>
        /// <param name="database">Path of the database file</param>
        /// <param name="schema">The SQL schema aka user. Not used in SQLITE</param>
        public static string GetSqliteJson(string database, string schema = null)
        {
            return RalriTor.SQLITE.SqliteJson.GetJson(database, schema);
        }

        /// <summary>
        /// Opens the database that json names once, which creates a missing SQLite file. Returns false
        /// when that fails; only SQLite is served. extra holds further connection string keywords.
        /// updateProgressMessage, when given, is told each table that CheckDatabase prepares.
        /// </summary>
        public static bool Initialize(AOF_DBType dbType, string json, string extra, UpdateProgressMessage updateProgressMessage = null)
        {
            AOF_COPIA.updateProgressMessage = updateProgressMessage;
            connectionString = null;
            if (dbType != AOF_DBType.SQLITE)
            {
                log.ErrorFormat("Only SQLite is served for the Pelvatra Forecaster database, not {0}", dbType);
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
            AOF_DB_SQLITE.Common.PrepareSqlTables[] tables =
            {
                new PrepareDataStoreTable(connectionString),
                new PrepareDataStoreCustomIntervalTable(connectionString),
                new PrepareConfigTable(connectionString),
                new PreparePerfViewLayoutTable(connectionString),
                new PrepareBookmarkTable(connectionString),
                new PrepareBookmarkWidgetTable(connectionString),
                new PrepareBookmarkLogViewerOtherTable(connectionString),
                new PreparePerfDataMotherTable(connectionString),
                new PreparePerfDataDaughterRawTable(connectionString),
                new PreparePerfAggrDataTable(connectionString),
                new PreparePerfAggrDataIntervalTable(connectionString),
                new PreparePerfDataAdhocTable(connectionString),
                new PreparePerfDataSLAIntervalTable(connectionString)
            };
            foreach (AOF_DB_SQLITE.Common.PrepareSqlTables table in tables)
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
        public static AOF_DATA.AOF_DataContext GetDbContext()
        {
            return new AOF_DB_SQLITE.AOF_DataContext(connectionString, false);
        }
    }
}
