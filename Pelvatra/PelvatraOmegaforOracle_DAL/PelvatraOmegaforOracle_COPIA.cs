using System.Reflection;
using DraleBex.ADO;
using log4net;
using RalriTor;

namespace PelvatraOmegaforOracle_DAL
{
    public enum PelvatraOmegaforOracle_DBType
    {
        SqlServer,
        SqlServerCompact,
        Sqlite
    }

    /// <summary>
    /// Data layer of the Pelvatra Omega for Oracle database.
    /// </summary>
    public static class PelvatraOmegaforOracle_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string connectionString;
        private static UpdateProgressMessage updateProgressMessage;

        /// <summary>
        /// Opens the database that json names once, which creates a missing SQLite file. Returns false
        /// when that fails; only SQLite is served. extra holds further connection string keywords.
        /// updateProgressMessage, when given, is told each table that CheckDatabase prepares.
        /// </summary>
        public static bool Initialize(PelvatraOmegaforOracle_DBType dbType, string json, string extra, UpdateProgressMessage updateProgressMessage = null)
        {
            PelvatraOmegaforOracle_COPIA.updateProgressMessage = updateProgressMessage;
            connectionString = null;
            if (dbType != PelvatraOmegaforOracle_DBType.Sqlite)
            {
                log.ErrorFormat("Only SQLite is served for the Pelvatra Omega for Oracle database, not {0}", dbType);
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
            DraleBex.Common.PrepareSqlTables[] tables =
            {
                new PrepareOmegaSDKRuleOneCounterTable(connectionString),
                new PrepareOmegaSDKRuleOneServiceTable(connectionString),
                new PrepareOmegaSDKRulePSParamTable(connectionString),
                new PrepareOmegaSDKRuleQueryParamTable(connectionString)
            };
            foreach (DraleBex.Common.PrepareSqlTables table in tables)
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
