using System.Data.Entity;
using RalriTor;
using PelvatraDbAudit;
using PelvatraGSO_DATA.Models;

namespace PelvatraGSO_DB_SQLITE
{
    /// <summary>
    /// The Pelvatra GSO tables of a SQLite database.
    /// </summary>
    [DbConfigurationType(@"RalriTor.SqliteDbConfiguration, RalriTor")]
    public class PelvatraGSO_DataContext : global::PelvatraGSO_DATA.PelvatraGSO_DataContext
    {
        public PelvatraGSO_DataContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // Only the Prepare*Table classes create the schema; Entity Framework never does.
            Database.SetInitializer<PelvatraGSO_DataContext>(null);
        }

        /// <summary>
        /// Maps every entity onto its SQLite table. A property takes the column of its own name
        /// (SQLite compares names without case), so only other names are given.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            modelBuilder.MapRecordColumns(false);

            modelBuilder.Entity<OmegaMotorTable>().ToTable("VALNEVO_OMEGA_ENGINE").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaGSOTable>().ToTable("VALNEVO_OMEGA_GSO").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaContactTable>().ToTable("VALNEVO_OMEGA_CONTACT").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaUserTable>().ToTable("VALNEVO_OMEGA_USER").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaLocationTable>().ToTable("VALNEVO_OMEGA_LOCATION").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaLocationPreferEngineTable>().ToTable("VALNEVO_OMEGA_LOCATION_PREFER_ENGINE").HasKey(c => c.uuid);
            modelBuilder.Entity<CommonConfigTable>().ToTable("VALNEVO_OMEGA_COMMON_CONFIGURATION").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaUserEventTable>().ToTable("VALNEVO_OMEGA_USER_EVENT").HasKey(c => c.uuid);
            modelBuilder.Entity<DbAuditLog>().ToTable("VALNEVO_OMEGA_AUDIT_LOG").HasKey(c => c.uuid);

            modelBuilder.Entity<OmegaLocationPreferEngineTable>().HasRequired(s => s.parent).WithMany(s => s.omegalocationpreferengines).HasForeignKey(s => s.mother_uuid);
        }
    }
}
