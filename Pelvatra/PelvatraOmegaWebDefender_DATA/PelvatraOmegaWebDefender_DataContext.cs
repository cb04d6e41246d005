/*
 * Entity Framework context for the WebDefender rules, run under the SQLite DbConfiguration that
 * the attribute names from RalriTor. The constructor opens on the given connection string and
 * turns off database initialization. With bLog, it sends the SQL that Entity Framework emits to
 * log4net at Debug level. OnModelCreating applies the shared record column mapping first. It then
 * stores the abstract OmegaSDKRuleTable and all nineteen of its kinds in the single
 * VALNEVO_OMEGA_WEBDEFENDER_RULE table, keyed by uuid and told apart by DISCRIMINATOR.
 */
using System.Data.Entity;
using static RalriTor.RecordColumns;
using System.Reflection;
using PelvatraOmegaWebDefender_DATA.Models;
using log4net;

namespace PelvatraOmegaWebDefender_DATA
{
    /// <summary>
    /// The Pelvatra Omega for WebDefender tables of a SQLite database.
    /// </summary>
    [DbConfigurationType(@"RalriTor.SqliteDbConfiguration, RalriTor")]
    public class PelvatraOmegaWebDefender_DataContext : DbContext
    {
        /// <summary>
        /// Named after this context type; written to only when the constructor was given bLog.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <param name="bLog">Logs the SQL that Entity Framework sends</param>
        public PelvatraOmegaWebDefender_DataContext(string connectionString, bool bLog)
            : base(connectionString)
        {
            // Only the Prepare*Table classes create the schema; Entity Framework never does.
            Database.SetInitializer<PelvatraOmegaWebDefender_DataContext>(null);
            // Without bLog, Database.Log stays unset and nothing is logged; with it, every message
            // Entity Framework passes to Log goes out as one Debug entry.
            if (bLog)
                Database.Log = m => log.Debug(m);
        }

        /// <summary>
        /// The one set for every kind: a query on it returns each row as the subclass its
        /// DISCRIMINATOR names, and OfType&lt;T&gt;() narrows it to one kind.
        /// </summary>
        public DbSet<OmegaSDKRuleTable> omegasdkrules { get; set; }

        /// <summary>
        /// Maps every rule kind onto the one rule table. A property takes the column of its own
        /// name (SQLite compares names without case), so only other names are given.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Applied before the rule mapping below, through the using static of
            // RalriTor.RecordColumns.
            modelBuilder.MapRecordColumns(false);

            // Needed because the property name and the column name differ by the underscore; uuid,
            // folder_uuid and the other properties match their columns by name.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.folderPath).HasColumnName("FOLDER_PATH");
            // Table-per-hierarchy: the DISCRIMINATOR column has no property of its own, and Entity
            // Framework writes the value for the saved object's type on insert, e.g. an
            // OmegaSDKRuleFTPSiteTable row gets omegasdkruleftpsite. Changing a value here leaves
            // rows already saved with the old one unmatched by their class.
            modelBuilder.Entity<OmegaSDKRuleTable>()
                .ToTable("VALNEVO_OMEGA_WEBDEFENDER_RULE")
                .HasKey(c => c.uuid)
                .Map<OmegaSDKRuleIISWebsiteAvailabilityTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiiswebsiteavailability"); })
                .Map<OmegaSDKRuleIISWebsiteResponseTimeTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiiswebsiteresponsetime"); })
                .Map<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiiswebsiteerrorcodecheck"); })
                .Map<OmegaSDKRuleIISApplicationPoolAvailabilityTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiisapplicationpoolavailability"); })
                .Map<OmegaSDKRuleIISWorkerProcessCPUUsageTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiisworkerprocesscpuusage"); })
                .Map<OmegaSDKRuleIISWorkerProcessCountTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiisworkerprocesscount"); })
                .Map<OmegaSDKRuleIISWorkerProcessStatusTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiisworkerprocessstatus"); })
                .Map<OmegaSDKRuleServerUptimeTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleserveruptime"); })
                .Map<OmegaSDKRuleIdleWorkersTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleidleworkers"); })
                .Map<OmegaSDKRuleBusyWorkersTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulebusyworkers"); })
                .Map<OmegaSDKRuleTotalAccessTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruletotalaccess"); })
                .Map<OmegaSDKRuleRequestPerSecondTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulerequestpersecond"); })
                .Map<OmegaSDKRuleBytesPerSecondTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulebytespersecond"); })
                .Map<OmegaSDKRuleWebsiteAvailabilityTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulewebsiteavailability"); })
                .Map<OmegaSDKRuleWebsiteResponseTimeTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulewebsiteresponsetime"); })
                .Map<OmegaSDKRuleWebsiteReliabilityTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulewebsitereliability"); })
                .Map<OmegaSDKRuleEmailPerformanceTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleemailperformance"); })
                .Map<OmegaSDKRuleFTPSiteTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleftpsite"); })
                .Map<OmegaSDKRulePerfTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleperf"); });
        }
    }
}
