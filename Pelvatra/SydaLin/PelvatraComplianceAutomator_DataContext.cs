using System.Data.Entity;
using System.Reflection;
using PelvatraComplianceAutomator_DATA.Models;
using RalriTor;
using log4net;

namespace SydaLin
{
    /// <summary>
    /// The Pelvatra Compliance Automator tables of a SQLite database.
    /// </summary>
    [DbConfigurationType(@"RalriTor.SqliteDbConfiguration, RalriTor")]
    public class PelvatraComplianceAutomator_DataContext : DbContext
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <param name="bLog">Logs the SQL that Entity Framework sends</param>
        public PelvatraComplianceAutomator_DataContext(string connectionString, bool bLog)
            : base(connectionString)
        {
            // Only the Prepare*Table classes create the schema; Entity Framework never does.
            Database.SetInitializer<PelvatraComplianceAutomator_DataContext>(null);
            if (bLog)
                Database.Log = m => log.Debug(m);
        }

        public DbSet<OmegaSDKRuleTable> omegasdkrules { get; set; }
        public DbSet<OmegaSDKRulePSParamTable> omegasdkrulepsparams { get; set; }
        public DbSet<OmegaSDKRuleWindowsEventLogCommentTable> omegasdkrulewindowseventlogcomments { get; set; }

        /// <summary>
        /// Maps every entity onto its SQLite table. A property takes the column of its own name
        /// (SQLite compares names without case), so only other names are given.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            modelBuilder.MapRecordColumns(false);

            modelBuilder.Entity<OmegaSDKRuleTable>().ToTable("VALNEVO_OMEGA_COMPLIANCE_RULE").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().ToTable("VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRuleWindowsEventLogCommentTable>().ToTable("VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT").HasKey(c => c.uuid);

            modelBuilder.Entity<OmegaSDKRulePSParamTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkrulepsparams).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaSDKRuleWindowsEventLogCommentTable>().HasRequired(s => s.parent).WithMany().HasForeignKey(s => s.mother_uuid);

            modelBuilder.Ignore<OmegaSDKRuleOneCounterTable>();
            modelBuilder.Ignore<OmegaSDKRuleOneServiceTable>();
        }
    }
}
