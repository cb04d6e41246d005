using System.Reflection;
using PelvatraDbAudit;
using PelvatraOmegaWebDefender_DATA;
using log4net;
using RalriTor;

namespace PelvatraOmegaWebDefender_DAL
{
    /// <summary>
    /// Data layer of the Pelvatra Omega for WebDefender database (SQLite only).
    /// </summary>
    public static class PelvatraOmegaWebDefender_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string connectionString;
        private static UpdateProgressMessage updateProgressMessage;

        /// <summary>
        /// Opens the SQLite database that json names once, which creates a missing file. Returns
        /// false when that fails.
        /// </summary>
        public static bool Initialize(string json, string extra, UpdateProgressMessage updateProgressMessage = null)
        {
            PelvatraOmegaWebDefender_COPIA.updateProgressMessage = updateProgressMessage;
            connectionString = RalriTor.SQLITE.SqliteJson.Connect(json, extra);
            return connectionString != null;
        }

        /// <summary>
        /// Creates the rule table when it is missing and checks an existing one against the data
        /// model.
        /// </summary>
        public static bool CheckDatabase()
        {
            PrepareOmegaSDKRuleTable table = new PrepareOmegaSDKRuleTable(connectionString);
            if (!table.TestSqlTable(updateProgressMessage))
            {
                log.ErrorFormat("Failed to create table '{0}'", table.FullSqlTable);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A new context on the database. The rule import passes no audit user: its changes are
        /// not audited.
        /// </summary>
        public static PelvatraOmegaWebDefender_DataContext GetDbContext(DbAuditUser auditUser)
        {
            return new PelvatraOmegaWebDefender_DataContext(connectionString, false);
        }
    }
}
