using System.Data.Entity;
using System.Reflection;
using PelvatraOmegaforOracle_DATA.Models;
using RalriTor;
using log4net;

namespace DraleBex
{
    /// <summary>
    /// The Pelvatra Omega for Oracle tables of a SQLite database.
    /// </summary>
    [DbConfigurationType(@"RalriTor.SqliteDbConfiguration, RalriTor")]
    public class PelvatraOmegaforOracle_DataContext : DbContext
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <param name="bLog">Logs the SQL that Entity Framework sends</param>
        public PelvatraOmegaforOracle_DataContext(string connectionString, bool bLog)
            : base(connectionString)
        {
            // Only the Prepare*Table classes create the schema; Entity Framework never does.
            Database.SetInitializer<PelvatraOmegaforOracle_DataContext>(null);
            if (bLog)
                Database.Log = m => log.Debug(m);
        }

        public DbSet<OmegaSDKRuleTable> omegasdkrules { get; set; }
        public DbSet<OmegaSDKRuleOneCounterTable> omegasdkruleonecounters { get; set; }
        public DbSet<OmegaSDKRuleOneServiceTable> omegasdkruleoneservices { get; set; }
        public DbSet<OmegaSDKRulePSParamTable> omegasdkrulepsparams { get; set; }
        public DbSet<OmegaSDKRuleQueryParamTable> omegasdkrulequeryparams { get; set; }

        /// <summary>
        /// Maps every entity onto its SQLite table. A property takes the column of its own name
        /// (SQLite compares names without case), so only other names are given.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            modelBuilder.MapRecordColumns(false);

            modelBuilder.Entity<OmegaSDKRuleTable>().ToTable("VALNEVO_OMEGA_ORACLE_RULE").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().ToTable("VALNEVO_OMEGA_ORACLE_RULE_ONE_COUNTER").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().ToTable("VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().ToTable("VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRuleQueryParamTable>().ToTable("VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM").HasKey(c => c.uuid);

            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkruleonecounters).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkruleoneservices).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkrulepsparams).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaSDKRuleQueryParamTable>().HasRequired(s => s.parent).WithMany().HasForeignKey(s => s.mother_uuid);
        }
    }
}
