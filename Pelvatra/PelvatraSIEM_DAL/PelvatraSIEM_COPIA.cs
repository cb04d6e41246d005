using System.Reflection;
using SolvaTia.ADO;
using log4net;
using RalriTor;

namespace PelvatraSIEM_DAL
{
    public enum PelvatraSIEM_DBType
    {
        SqlServer,
        SqlServerCompact,
        Sqlite
    }

    /// <summary>
    /// Data layer of the Pelvatra SIEM database.
    /// </summary>
    public static partial class PelvatraSIEM_COPIA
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
        public static bool Initialize(PelvatraSIEM_DBType dbType, string json, string extra, UpdateProgressMessage updateProgressMessage = null)
        {
            PelvatraSIEM_COPIA.updateProgressMessage = updateProgressMessage;
            PelvatraSIEM_COPIA.dbType = dbType;
            connectionString = null;
            if (dbType != PelvatraSIEM_DBType.Sqlite)
            {
                log.ErrorFormat("Only SQLite is served for the Pelvatra SIEM database, not {0}", dbType);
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
            SolvaTia.Common.PrepareSqlTables[] tables =
            {
                new PrepareConfigTable(connectionString),
                new PrepareArchiveRepositoryTable(connectionString),
                new PrepareComplianceFileSystemTable(connectionString),
                new PrepareComplianceGroupManagementTable(connectionString),
                new PrepareComplianceHostSessionTable(connectionString),
                new PrepareComplianceKerberosAuthTable(connectionString),
                new PrepareComplianceLogonLogoffTable(connectionString),
                new PrepareComplianceNPSOperationTable(connectionString),
                new PrepareCompliancePolicyChangeTable(connectionString),
                new PrepareComplianceProcessEventTable(connectionString),
                new PrepareComplianceSystemEventTable(connectionString),
                new PrepareComplianceTaskEventTable(connectionString),
                new PreparePerfValueTable(connectionString),
                new PreparePerfDayValueTable(connectionString),
                new PreparePolicyTable(connectionString),
                new PreparePolicyParamTable(connectionString),
                new PrepareWaterMarkTable(connectionString)
            };
            foreach (SolvaTia.Common.PrepareSqlTables table in tables)
            {
                if (!table.TestSqlTable(updateProgressMessage))
                {
                    log.ErrorFormat("Failed to create table '{0}'", table.FullSqlTable);
                    return false;
                }
            }
            return true;
        }
    }
}
