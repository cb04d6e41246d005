using System.Reflection;
using AAM_DB_SQLITE.ADO;
using log4net;
using RalriTor;

namespace AAM_DAL
{
    public enum AAM_DBType
    {
        MsSQLServer,
        MS_SQLCE,
        SQLite
    }

    /// <summary>
    /// Data layer of the Pelvatra Alert Mechanism database.
    /// </summary>
    public static partial class AAM_COPIA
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
        public static bool Initialize(AAM_DBType dbType, string json, string extra, UpdateProgressMessage updateProgressMessage = null)
        {
            AAM_COPIA.updateProgressMessage = updateProgressMessage;
            connectionString = null;
            if (dbType != AAM_DBType.SQLite)
            {
                log.ErrorFormat("Only SQLite is served for the Pelvatra Alert Mechanism database, not {0}", dbType);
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
            AAM_DB_SQLITE.Common.PrepareSqlTables[] tables =
            {
                new PrepareConfigTable(connectionString),
                new PrepareEventArchiveTable(connectionString),
                new PrepareEventFiredTable(connectionString),
                new PrepareEventOccurTable(connectionString),
                new PrepareKBTable(connectionString),
                new PrepareMacroAccountTable(connectionString),
                new PrepareMacroAccountItemTable(connectionString),
                new PrepareMacroEventIDTable(connectionString),
                new PrepareMacroProgramTable(connectionString),
                new PrepareMacroProgramItemTable(connectionString),
                new PrepareMacroUserTable(connectionString),
                new PrepareMapStickerTable(connectionString),
                new PrepareAAMRuntimeStatTable(connectionString),
                new PrepareAlertTable(connectionString),
                new PrepareEventConsoleTable(connectionString),
                new PrepareEventKeywordTable(connectionString),
                new PrepareEventInstanceTable(connectionString),
                new PrepareEventEAPMemoTable(connectionString),
                new PrepareEventAlertMemoTable(connectionString),
                new PrepareEscalationEnvironmentTable(connectionString),
                new PrepareEscalationUserTable(connectionString),
                new PrepareEscalationAlertTable(connectionString),
                new PrepareMapTable(connectionString),
                new PrepareNamedDefinitionTable(connectionString, "VALNEVO_AAM_MACRO_ALERT"),
                new PrepareNamedDefinitionTable(connectionString, "VALNEVO_AAM_MACRO_EMAIL"),
                new PrepareNamedDefinitionTable(connectionString, "VALNEVO_AAM_MACRO_SERVICE"),
                new PrepareNamedDefinitionTable(connectionString, "VALNEVO_AAM_MACRO_SMS")
            };
            foreach (AAM_DB_SQLITE.Common.PrepareSqlTables table in tables)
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
