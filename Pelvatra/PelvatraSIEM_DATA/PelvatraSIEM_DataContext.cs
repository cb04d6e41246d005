/*
 * Declares the Entity Framework context of the Pelvatra SIEM data layer: seventeen DbSet
 * properties, one per model class, on a DbContext built from the connection string it is given.
 * PelvatraSIEM_COPIA.GetDbContext creates a new derived context for each Get, Add and
 * ClearObjectDB call and passes false for bLog.
 */
using System.Data.Entity;
using System.Reflection;
using PelvatraSIEM_DATA.Models;
using log4net;

namespace PelvatraSIEM_DATA
{
    /// <summary>
    /// The tables of the Pelvatra SIEM database. Each database engine has a context deriving
    /// from this one that maps them.
    /// </summary>
    public abstract class PelvatraSIEM_DataContext : DbContext
    {
        /// <summary>
        /// One logger for the type, shared by every context instance; it receives SQL only when the
        /// constructor's bLog is true.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <param name="bLog">Logs the SQL that Entity Framework sends</param>
        protected PelvatraSIEM_DataContext(string connectionString, bool bLog)
            : base(connectionString)
        {
            // Database.Log receives each piece of SQL text Entity Framework produces; sending it
            // to log.Debug means it shows only when debug logging is on for this logger.
            if (bLog)
                Database.Log = m => log.Debug(m);
        }

        /// <summary>
        /// DbContext fills each public DbSet property that has a setter when the context is
        /// constructed, so these are not null in a live context, and queries through them use the
        /// connection given to the constructor.
        /// </summary>
        public DbSet<ComplianceFileSystemTable> compliancefilesystems { get; set; }
        public DbSet<ComplianceGroupManagementTable> compliancegroupmanagements { get; set; }
        public DbSet<ComplianceHostSessionTable> compliancehostsessions { get; set; }
        public DbSet<ComplianceKerberosAuthTable> compliancekerberosauths { get; set; }
        public DbSet<ComplianceLogonLogoffTable> compliancelogonlogoffs { get; set; }
        public DbSet<ComplianceNPSOperationTable> compliancenpsoperations { get; set; }
        public DbSet<CompliancePolicyChangeTable> compliancepolicychanges { get; set; }
        public DbSet<ComplianceProcessEventTable> complianceprocessevents { get; set; }
        public DbSet<ComplianceSystemEventTable> compliancesystemevents { get; set; }
        public DbSet<ComplianceTaskEventTable> compliancetaskevents { get; set; }
        public DbSet<PerfDayValueTable> perfdayvalues { get; set; }
        public DbSet<PerfValueTable> perfvalues { get; set; }
        public DbSet<PolicyParamTable> policyparams { get; set; }
        public DbSet<PolicyTable> policys { get; set; }
        public DbSet<WaterMarkTable> watermarks { get; set; }
        public DbSet<ConfigTable> configs { get; set; }
        public DbSet<ArchiveRepositoryTable> archiverepositorys { get; set; }
    }
}
