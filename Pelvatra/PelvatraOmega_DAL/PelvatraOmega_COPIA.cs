/*
 * Holds the connection state that the rest of PelvatraOmega_COPIA relies on and prepares the
 * database tables. Initialize must run first: it stores the progress callback and the connection
 * string in static fields, which GetDbContext and CheckDatabase then read, and it accepts only
 * SQLite. CheckDatabase builds one preparer per table on that connection string and tests them in
 * list order, giving up at the first failure. GetSqliteJson builds the settings text that
 * Initialize takes.
 */
using System.Reflection;
using ElreRen.ADO;
using log4net;
using RalriTor;

namespace PelvatraOmega_DAL
{
    /// <summary>
    /// Only Sqlite passes Initialize; SqlServer and SqlServerCompact make it log an error and
    /// return false.
    /// </summary>
    public enum PelvatraOmega_DBType
    {
        SqlServer,
        SqlServerCompact,
        Sqlite
    }

    /// <summary>
    /// Data layer of the Pelvatra Omega database.
    /// </summary>
    public static partial class PelvatraOmega_COPIA
    {
        /// <summary>
        /// Used for the rejected database type in Initialize and for a table that fails in
        /// CheckDatabase.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null until Initialize succeeds, and set back to null at the start of each call to
        /// Initialize.
        /// </summary>
        private static string connectionString;
        /// <summary>
        /// Kept for CheckDatabase, which hands it to each table's TestSqlTable; null when
        /// Initialize got none.
        /// </summary>
        private static UpdateProgressMessage updateProgressMessage;

        /// <summary>
        /// The settings that Initialize takes for a SQLite database file.
        /// </summary>
        /// <param name="database">Path of the database file</param>
        /// <param name="schema">The SQL schema aka user. Not used in SQLITE</param>
        public static string GetSqliteJson(string database, string schema = null)
        {
            // Same call as GetSqlServerCompactJson, so both give the same settings for the same
            // file and schema.
            return RalriTor.SQLITE.SqliteJson.GetJson(database, schema);
        }

        /// <summary>
        /// Opens the database that json names once, which creates a missing SQLite file. Returns false
        /// when that fails; only SQLite is served. extra holds further connection string keywords.
        /// updateProgressMessage, when given, is told each table that CheckDatabase prepares.
        /// </summary>
        public static bool Initialize(PelvatraOmega_DBType dbType, string json, string extra, UpdateProgressMessage updateProgressMessage = null)
        {
            // Stored before dbType is checked, so even a rejected call replaces the earlier
            // callback.
            PelvatraOmega_COPIA.updateProgressMessage = updateProgressMessage;
            // Cleared first so a rejected type or failed connection leaves no earlier connection
            // string behind for GetDbContext or CheckDatabase to use.
            connectionString = null;
            if (dbType != PelvatraOmega_DBType.Sqlite)
            {
                log.ErrorFormat("Only SQLite is served for the Pelvatra Omega database, not {0}", dbType);
                return false;
            }
            // Null here is taken as failure by the return below, making Initialize return false.
            connectionString = RalriTor.SQLITE.SqliteJson.Connect(json, extra);
            return connectionString != null;
        }

        /// <summary>
        /// Creates each missing table of the database and checks each existing one against the data
        /// model. Stops at the first table that fails.
        /// </summary>
        public static bool CheckDatabase()
        {
            // List order is the order in which tables are tested. DeviceConfigurationExecJob comes
            // after DeviceConfigurationTask, and the RuleDownScript, RuleDownCascadeLogic,
            // RuleOneService and RuleOneProc tables come after BaselineRule, matching the parent
            // navigations of their rows. The last four share PrepareOmegaRuleTable and differ only
            // by table name.
            ElreRen.Common.PrepareSqlTables[] tables =
            {
                new PrepareOmegaLicenseTable(connectionString),
                new PrepareOmegaLicenseProductTable(connectionString),
                new PrepareOmegaSLAStatusTable(connectionString),
                new PrepareOmegaRuleExecutionTable(connectionString),
                new PrepareOmegaExcessiveAuditFailureTable(connectionString),
                new PrepareOmegaDaughterTable(connectionString),
                new PrepareOmegaAgentTable(connectionString),
                new PrepareOmegaConfigTable(connectionString),
                new PrepareOmegaTaskStateTable(connectionString),
                new PrepareOmegaJobWatermarkTable(connectionString),
                new PrepareOmegaExecJobTable(connectionString),
                new PrepareOmegaRelatorTable(connectionString),
                new PrepareOmegaRelatorRuleTable(connectionString),
                new PrepareOmegaRelatorMGroupTable(connectionString),
                new PrepareOmegaRelatorScheduleTable(connectionString),
                new PrepareOmegaRelatorEscalationTable(connectionString),
                new PrepareOmegaRelatorNotificationTable(connectionString),
                new PrepareOmegaRelatorAlertTable(connectionString),
                new PrepareOmegaWorkflowTable(connectionString),
                new PrepareOmegaNetworkScanTable(connectionString),
                new PrepareOmegaReportTable(connectionString),
                new PrepareDeviceConfigurationTaskTable(connectionString),
                new PrepareDeviceConfigurationExecJobTable(connectionString),
                new PrepareOmegaDaughterEventTable(connectionString),
                new PrepareOmegaDaughterEventKeywordTable(connectionString),
                new PrepareOmegaEasyAutomatorTable(connectionString),
                new PrepareOmegaRDLTable(connectionString),
                new PrepareOmegaReportColumnTable(connectionString),
                new PrepareOmegaReportGroupTable(connectionString),
                new PrepareOmegaReportGroupItemTable(connectionString),
                new PrepareOmegaReportNodeTable(connectionString),
                new PrepareOmegaReportParamTable(connectionString),
                new PrepareOmegaReportPerfTable(connectionString),
                new PreparePendingUpdateTable(connectionString),
                new PrepareWindowsUpdateManagerTable(connectionString),
                new PrepareWorkflowAuditTable(connectionString),
                new PrepareWorkflowStepAuditTable(connectionString),
                new PrepareWorkflowStepMachineAuditTable(connectionString),
                new PrepareWorkflowStepMachineUpdateAuditTable(connectionString),
                new PrepareOmegaBaselineRuleTable(connectionString),
                new PrepareOmegaRuleDownScriptTable(connectionString),
                new PrepareOmegaRuleDownCascadeLogicTable(connectionString),
                new PrepareOmegaRuleOneServiceTable(connectionString),
                new PrepareOmegaRuleOneProcTable(connectionString),
                new PrepareOmegaRuleTable(connectionString, "VALNEVO_OMEGA_SNMP_RULE"),
                new PrepareOmegaRuleTable(connectionString, "VALNEVO_OMEGA_SQLSERVER_RULE"),
                new PrepareOmegaRuleTable(connectionString, "VALNEVO_OMEGA_ORACLE_RULE"),
                new PrepareOmegaRuleTable(connectionString, "VALNEVO_OMEGA_COMPLIANCE_RULE")
            };
            foreach (ElreRen.Common.PrepareSqlTables table in tables)
            {
                // A false result ends the loop: tables earlier in the list stay as prepared, and
                // later ones are not tested in this call.
                if (!table.TestSqlTable(updateProgressMessage))
                {
                    log.ErrorFormat("Failed to create table '{0}'", table.FullSqlTable);
                    return false;
                }
            }
            // Reached only when every table in the list passed.
            return true;
        }
    }
}
