using System.Reflection;
using SelsaTec.ADO;
using log4net;
using RalriTor;

namespace PelvatraOmegaforActiveDirectory_DAL
{
    public enum PelvatraOmegaforActiveDirectory_DBType
    {
        SqlServer,
        SqlServerCompact,
        Sqlite
    }

    /// <summary>
    /// Data layer of the Pelvatra Omega for Active Directory database.
    /// </summary>
    public static class PelvatraOmegaforActiveDirectory_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string connectionString;
        private static UpdateProgressMessage updateProgressMessage;

        /// <summary>
        /// Opens the database that json names once, which creates a missing SQLite file. Returns false
        /// when that fails; only SQLite is served. extra holds further connection string keywords.
        /// updateProgressMessage, when given, is told each table that CheckDatabase prepares.
        /// </summary>
        public static bool Initialize(PelvatraOmegaforActiveDirectory_DBType dbType, string json, string extra, UpdateProgressMessage updateProgressMessage = null)
        {
            PelvatraOmegaforActiveDirectory_COPIA.updateProgressMessage = updateProgressMessage;
            connectionString = null;
            if (dbType != PelvatraOmegaforActiveDirectory_DBType.Sqlite)
            {
                log.ErrorFormat("Only SQLite is served for the Pelvatra Omega for Active Directory database, not {0}", dbType);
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
            SelsaTec.Common.PrepareSqlTables[] tables =
            {
                new PrepareOmegaSDKRuleTable(connectionString),
                new PrepareOmegaSDKRuleOneCounterTable(connectionString),
                new PrepareOmegaSDKRuleOneServiceTable(connectionString),
                new PrepareOmegaSDKRulePSParamTable(connectionString)
            };
            foreach (SelsaTec.Common.PrepareSqlTables table in tables)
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
