using System.Reflection;
using SydaLin.ADO;
using log4net;
using RalriTor;

namespace PelvatraComplianceAutomator_DAL
{
    public enum PelvatraComplianceAutomator_DBType
    {
        SqlServer,
        SqlServerCompact,
        Sqlite
    }

    /// <summary>
    /// Data layer of the Pelvatra Compliance Automator database.
    /// </summary>
    public static class PelvatraComplianceAutomator_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string connectionString;
        private static UpdateProgressMessage updateProgressMessage;

        /// <summary>
        /// Opens the database that json names once, which creates a missing SQLite file. Returns false
        /// when that fails; only SQLite is served. extra holds further connection string keywords.
        /// updateProgressMessage, when given, is told each table that CheckDatabase prepares.
        /// </summary>
        public static bool Initialize(PelvatraComplianceAutomator_DBType dbType, string json, string extra, UpdateProgressMessage updateProgressMessage = null)
        {
            PelvatraComplianceAutomator_COPIA.updateProgressMessage = updateProgressMessage;
            connectionString = null;
            if (dbType != PelvatraComplianceAutomator_DBType.Sqlite)
            {
                log.ErrorFormat("Only SQLite is served for the Pelvatra Compliance Automator database, not {0}", dbType);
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
            SydaLin.Common.PrepareSqlTables[] tables =
            {
                new PrepareOmegaSDKRulePSParamTable(connectionString),
                new PrepareOmegaSDKRuleWindowsEventLogCommentTable(connectionString)
            };
            foreach (SydaLin.Common.PrepareSqlTables table in tables)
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
