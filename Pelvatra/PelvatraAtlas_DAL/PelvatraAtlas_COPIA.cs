/*
 * Static data layer of the Atlas database. Initialize stores the progress callback and builds
 * connectionString, for SQLite only. CheckDatabase then prepares each table using that string. The
 * two methods share static state, so CheckDatabase needs a successful Initialize first; without
 * one, every preparer gets a null connection string.
 */
using System.Reflection;
using FenleRo.ADO;
using log4net;
using RalriTor;

namespace PelvatraAtlas_DAL
{
    /// <summary>
    /// Initialize accepts only SQLite; it logs the other values and refuses them.
    /// </summary>
    public enum PelvatraAtlas_DBType
    {
        MsSQLServer,
        MS_SQLCE,
        SQLite
    }

    /// <summary>
    /// Data layer of the Pelvatra Atlas database.
    /// </summary>
    public static partial class PelvatraAtlas_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Stays null until Initialize succeeds, and GetDbContext and the table preparers all read
        /// it.
        /// </summary>
        private static string connectionString;
        /// <summary>
        /// Passed to each TestSqlTable call in CheckDatabase.
        /// </summary>
        private static UpdateProgressMessage updateProgressMessage;

        /// <summary>
        /// Opens the database that json names once, which creates a missing SQLite file. Returns false
        /// when that fails; only SQLite is served. extra holds further connection string keywords.
        /// updateProgressMessage, when given, is told each table that CheckDatabase prepares.
        /// </summary>
        public static bool Initialize(PelvatraAtlas_DBType dbType, string json, string extra, UpdateProgressMessage updateProgressMessage = null)
        {
            // The callback is stored before the type check, so even a rejected call replaces it.
            PelvatraAtlas_COPIA.updateProgressMessage = updateProgressMessage;
            // Cleared first, so a failed call leaves no string from an earlier successful one.
            connectionString = null;
            if (dbType != PelvatraAtlas_DBType.SQLite)
            {
                log.ErrorFormat("Only SQLite is served for the Pelvatra Atlas database, not {0}", dbType);
                return false;
            }
            // A null result from Connect counts as failure and becomes the false return.
            connectionString = RalriTor.SQLITE.SqliteJson.Connect(json, extra);
            return connectionString != null;
        }

        /// <summary>
        /// Creates each missing table of the database and checks each existing one against the data
        /// model. Stops at the first table that fails.
        /// </summary>
        public static bool CheckDatabase()
        {
            // The order matters because the loop stops at the first failure: a failure on the
            // MonitoringGroup preparer, for example, leaves every table after it in the list
            // unchecked.
            FenleRo.Common.PrepareSqlTables[] tables =
            {
                new PrepareDeviceConfigurationTable(connectionString),
                new PrepareEntityTable(connectionString),
                new PrepareEAPObjectTable(connectionString),
                new PrepareEAPObjectRuleTable(connectionString),
                new PrepareEntityApplicationTable(connectionString),
                new PrepareEntityAzureTable(connectionString),
                new PrepareEntityDependencyTable(connectionString),
                new PrepareEntityExchangeTable(connectionString),
                new PrepareEntityExtendedPropertyTable(connectionString),
                new PrepareEntityLicensedProductTable(connectionString),
                new PrepareEntityOracleTable(connectionString),
                new PrepareEntityOracleOtherInstanceTable(connectionString),
                new PrepareEntityPreferredEngineTable(connectionString),
                new PrepareEntityRoleTable(connectionString),
                new PrepareEntitySQLTable(connectionString),
                new PrepareEntitySQLOtherInstanceTable(connectionString),
                new PrepareEntitySnmpTable(connectionString),
                new PrepareInternetObjectUrlsTable(connectionString),
                new PrepareIpDeviceBackupTable(connectionString),
                new PrepareIpDeviceConsoleTable(connectionString),
                new PrepareIpDeviceNeighborTable(connectionString),
                new PrepareIpDevicePortTable(connectionString),
                new PrepareMonitoringGroupTable(connectionString),
                new PrepareNetworkGroupTable(connectionString),
                new PrepareNetworkGroupExtendedPropertyTable(connectionString),
                new PrepareNetworkGroupPreferredEngineTable(connectionString),
                new PrepareOmegaCredentialTable(connectionString),
                new PrepareOmegaKnownApplicationTable(connectionString)
            };
            foreach (FenleRo.Common.PrepareSqlTables table in tables)
            {
                // On false, the log names the table through FullSqlTable before the method
                // returns.
                if (!table.TestSqlTable(updateProgressMessage))
                {
                    log.ErrorFormat("Failed to create table '{0}'", table.FullSqlTable);
                    return false;
                }
            }
            // Reached only when every preparer in the list has passed.
            return true;
        }
    }
}
