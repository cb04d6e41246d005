using System.Data.Entity;
using System.Reflection;
using CAL_DATA.Models;
using log4net;

namespace CAL_DATA
{
    /// <summary>
    /// The tables of the Pelvatra Calendar database. Each database engine has a context deriving
    /// from this one that maps them.
    /// </summary>
    public abstract class CAL_DataContext : DbContext
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <param name="bLog">Logs the SQL that Entity Framework sends</param>
        protected CAL_DataContext(string connectionString, bool bLog)
            : base(connectionString)
        {
            if (bLog)
                Database.Log = m => log.Debug(m);
        }

        public DbSet<CalendarTable> calendars { get; set; }
        public DbSet<HolidayTable> holidays { get; set; }
    }
}
