/*
 * Entity Framework base context that a derived class opens with a connection string, exposing one
 * set per table and optionally sending generated SQL to log4net.
 */
using System.Data.Entity;
using System.Reflection;
using AOF_DATA.Models;
using log4net;

namespace AOF_DATA
{
    /// <summary>
    /// The tables of the Pelvatra Forecaster database. Each database engine has a context deriving
    /// from this one that maps them.
    /// </summary>
    public abstract class AOF_DataContext : DbContext
    {
        /// <summary>
        /// A single static logger named after this class serves every context instance.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <param name="bLog">Logs the SQL that Entity Framework sends</param>
        protected AOF_DataContext(string connectionString, bool bLog)
            : base(connectionString)
        {
            // When enabled, Entity Framework passes each SQL text it generates to this delegate,
            // which writes it at Debug level, so it appears only if log4net's Debug level is
            // enabled for this logger. When disabled, the Log delegate is not set here.
            if (bLog)
                Database.Log = m => log.Debug(m);
        }

        public DbSet<DataStoreTable> datastores { get; set; }
        public DbSet<DataStoreCustomIntervalTable> datastorecustomintervals { get; set; }
        public DbSet<ConfigTable> configs { get; set; }
        public DbSet<PerfViewLayoutTable> perfviewlayouts { get; set; }
        public DbSet<BookmarkTable> bookmarks { get; set; }
        public DbSet<BookmarkWidgetTable> bookmarkwidgets { get; set; }
        public DbSet<BookmarkLogViewerOtherTable> bookmarklogviewerothers { get; set; }
        public DbSet<PerfDataMotherTable> perfdatamothers { get; set; }
        public DbSet<PerfDataDaughterRawTable> perfdatadaughterraws { get; set; }
        public DbSet<PerfAggrDataIntervalTable> perfaggrdataintervals { get; set; }
        public DbSet<PerfAggrDataTable> perfaggrdatas { get; set; }
        public DbSet<PerfDataAdhocTable> perfdataadhocs { get; set; }
        public DbSet<PerfDataSLAIntervalTable> perfdataslaintervals { get; set; }
    }
}
