using System.Reflection;
using CAL_DB_SQLITE.ADO;
using log4net;
using RalriTor;

namespace CAL_DAL
{
    public enum CAL_DBType
    {
        MsSQLServer,
        MS_SQLCE,
        SQLite
    }

    /// <summary>
    /// Data layer of the Pelvatra Calendar database.
    /// </summary>
    public static partial class CAL_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string connectionString;
        private static UpdateProgressMessage updateProgressMessage;

        /// <summary>
        /// Opens the database that json names once, which creates a missing SQLite file. Returns false
        /// when that fails; only SQLite is served. extra holds further connection string keywords.
        /// updateProgressMessage, when given, is told each table that CheckDatabase prepares.
        /// </summary>
        public static bool Initialize(CAL_DBType dbType, string json, string extra, UpdateProgressMessage updateProgressMessage = null)
        {
            CAL_COPIA.updateProgressMessage = updateProgressMessage;
            connectionString = null;
            if (dbType != CAL_DBType.SQLite)
            {
                log.ErrorFormat("Only SQLite is served for the Pelvatra Calendar database, not {0}", dbType);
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
            CAL_DB_SQLITE.Common.PrepareSqlTables[] tables =
            {
                new PrepareCalendarTable(connectionString),
                new PrepareHolidayTable(connectionString)
            };
            foreach (CAL_DB_SQLITE.Common.PrepareSqlTables table in tables)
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
