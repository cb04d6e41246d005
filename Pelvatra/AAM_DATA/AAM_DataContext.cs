/*
 * Declares the Entity Framework context over the Alert Mechanism tables. An engine-specific
 * context derives from it, and AAM_COPIA.GetDbContext builds a new one on each call with SQL
 * logging off. Each DbSet property exposes one table for queries and changes, which are written
 * back through the context's SaveChanges. There are 27 sets, the same count as the tables that
 * AAM_COPIA.CheckDatabase prepares.
 */
using System.Data.Entity;
using System.Reflection;
using AAM_DATA.Models;
using log4net;

namespace AAM_DATA
{
    /// <summary>
    /// The tables of the Pelvatra Alert Mechanism database. Each database engine has a context deriving
    /// from this one that maps them.
    /// </summary>
    public abstract class AAM_DataContext : DbContext
    {
        /// <summary>
        /// A single logger is shared by every context. MethodBase.GetCurrentMethod() runs here in
        /// the static initializer, so the logger is named after AAM_DataContext even when a derived
        /// engine context writes to it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <param name="bLog">Logs the SQL that Entity Framework sends</param>
        protected AAM_DataContext(string connectionString, bool bLog)
            : base(connectionString)
        {
            // Database.Log receives each command and timing message that Entity Framework emits.
            // With bLog false it stays unset and nothing is written; AAM_COPIA.GetDbContext always
            // passes false.
            if (bLog)
                Database.Log = m => log.Debug(m);
        }

        public DbSet<ConfigTable> configs { get; set; }
        public DbSet<EventArchiveTable> eventarchives { get; set; }
        public DbSet<EventFiredTable> eventfireds { get; set; }
        public DbSet<EventOccurTable> eventoccurs { get; set; }
        public DbSet<KBTable> kbs { get; set; }
        public DbSet<MacroAccountItemTable> macroaccountitems { get; set; }
        public DbSet<MacroAccountTable> macroaccounts { get; set; }
        public DbSet<MacroEventIDTable> macroeventids { get; set; }
        public DbSet<MacroProgramItemTable> macroprogramitems { get; set; }
        public DbSet<MacroProgramTable> macroprograms { get; set; }
        public DbSet<MacroUserTable> macrousers { get; set; }
        public DbSet<MacroAlertTable> macroalerts { get; set; }
        public DbSet<MacroEmailTable> macroemails { get; set; }
        public DbSet<MacroSMSTable> macrosmss { get; set; }
        public DbSet<MacroServiceTable> macroservices { get; set; }
        public DbSet<MapTable> maps { get; set; }
        public DbSet<MapStickerTable> mapstickers { get; set; }
        public DbSet<AAMRuntimeStatTable> aamruntimestats { get; set; }
        public DbSet<AlertTable> alerts { get; set; }
        public DbSet<EventConsoleTable> eventconsoles { get; set; }
        public DbSet<EventKeywordTable> eventkeywords { get; set; }
        public DbSet<EventInstanceTable> eventinstances { get; set; }
        public DbSet<EventEAPMemoTable> eventeapmemos { get; set; }
        public DbSet<EventAlertMemoTable> eventalertmemos { get; set; }
        public DbSet<EscalationEnvironmentTable> escalationenvironments { get; set; }
        public DbSet<EscalationUserTable> escalationusers { get; set; }
        public DbSet<EscalationAlertTable> escalationalerts { get; set; }
    }
}
