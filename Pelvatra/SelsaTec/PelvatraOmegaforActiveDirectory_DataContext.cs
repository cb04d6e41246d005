using System.Data.Entity;
using System.Reflection;
using RalriTor;
using log4net;

namespace SelsaTec
{
    /// <summary>
    /// The Pelvatra Omega for Active Directory tables of a SQLite database.
    /// </summary>
    [DbConfigurationType(@"RalriTor.SqliteDbConfiguration, RalriTor")]
    public class PelvatraOmegaforActiveDirectory_DataContext : DbContext
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <param name="bLog">Logs the SQL that Entity Framework sends</param>
        public PelvatraOmegaforActiveDirectory_DataContext(string connectionString, bool bLog)
            : base(connectionString)
        {
            // Only the Prepare*Table classes create the schema; Entity Framework never does.
            Database.SetInitializer<PelvatraOmegaforActiveDirectory_DataContext>(null);
            if (bLog)
                Database.Log = m => log.Debug(m);
        }

        public DbSet<OmegaSDKRuleOneCounterTable> omegasdkruleonecounters { get; set; }
        public DbSet<OmegaSDKRuleOneServiceTable> omegasdkruleoneservices { get; set; }
        public DbSet<OmegaSDKRulePSParamTable> omegasdkrulepsparams { get; set; }
        public DbSet<OmegaSDKRuleTable> omegasdkrules { get; set; }

        /// <summary>
        /// Maps every entity onto its SQLite table. A property takes the column of its own name
        /// (SQLite compares names without case), so only other names are given.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            modelBuilder.MapRecordColumns(false);

            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().ToTable("VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().ToTable("VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().ToTable("VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRuleTable>().ToTable("VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE").HasKey(c => c.uuid);

            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkruleonecounters).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkruleoneservices).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkrulepsparams).HasForeignKey(s => s.mother_uuid);
        }
    }
}
