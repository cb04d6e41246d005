/*
 * Maps the Pelvatra SIEM entity classes onto SQLite tables by extending the PelvatraSIEM_DATA
 * context of the same name, passing through the connection string and logging flag. It switches
 * off database initialization for its own type. In OnModelCreating it gives every entity a table
 * name and a uuid key, then links two child entities to their parents through mother_uuid.
 */
using System.Data.Entity;
using RalriTor;
using PelvatraSIEM_DATA.Models;

namespace SolvaTia
{
    /// <summary>
    /// The Pelvatra SIEM tables of a SQLite database.
    /// </summary>
    [DbConfigurationType(@"RalriTor.SqliteDbConfiguration, RalriTor")]
    public class PelvatraSIEM_DataContext : global::PelvatraSIEM_DATA.PelvatraSIEM_DataContext
    {
        /// <summary>
        /// Entity Framework looks up initializers by the context's exact type, so one set for the
        /// base class does not cover this one.
        /// </summary>
        public PelvatraSIEM_DataContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // Only the Prepare*Table classes create the schema; Entity Framework never does.
            Database.SetInitializer<PelvatraSIEM_DataContext>(null);
        }

        /// <summary>
        /// Maps every entity onto its SQLite table. A property takes the column of its own name
        /// (SQLite compares names without case), so only other names are given.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The base mapping runs first, so the calls below replace any table name or key it
            // gave the same entities.
            base.OnModelCreating(modelBuilder);

            modelBuilder.MapRecordColumns(false);

            // HasKey is needed because uuid matches neither Entity Framework key convention, Id or
            // the class name plus Id.
            modelBuilder.Entity<ComplianceFileSystemTable>().ToTable("VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM").HasKey(c => c.uuid);
            modelBuilder.Entity<ComplianceGroupManagementTable>().ToTable("VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT").HasKey(c => c.uuid);
            modelBuilder.Entity<ComplianceHostSessionTable>().ToTable("VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION").HasKey(c => c.uuid);
            modelBuilder.Entity<ComplianceKerberosAuthTable>().ToTable("VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH").HasKey(c => c.uuid);
            modelBuilder.Entity<ComplianceLogonLogoffTable>().ToTable("VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF").HasKey(c => c.uuid);
            modelBuilder.Entity<ComplianceNPSOperationTable>().ToTable("VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION").HasKey(c => c.uuid);
            modelBuilder.Entity<CompliancePolicyChangeTable>().ToTable("VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE").HasKey(c => c.uuid);
            modelBuilder.Entity<ComplianceProcessEventTable>().ToTable("VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT").HasKey(c => c.uuid);
            modelBuilder.Entity<ComplianceSystemEventTable>().ToTable("VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT").HasKey(c => c.uuid);
            modelBuilder.Entity<ComplianceTaskEventTable>().ToTable("VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT").HasKey(c => c.uuid);
            modelBuilder.Entity<PerfDayValueTable>().ToTable("VALNEVO_SIEM_PERF_DAY_VALUE").HasKey(c => c.uuid);
            // PerfValueTable maps to the _MOTHER table; its rows are the parents of
            // PerfDayValueTable rows through the link below.
            modelBuilder.Entity<PerfValueTable>().ToTable("VALNEVO_SIEM_PERF_VALUE_MOTHER").HasKey(c => c.uuid);
            modelBuilder.Entity<PolicyParamTable>().ToTable("VALNEVO_SIEM_POLICY_PARAM").HasKey(c => c.uuid);
            modelBuilder.Entity<PolicyTable>().ToTable("VALNEVO_SIEM_POLICY").HasKey(c => c.uuid);
            // These two names must stay identical to the tables that PrepareConfigTable and
            // PrepareArchiveRepositoryTable create.
            modelBuilder.Entity<ConfigTable>().ToTable("VALNEVO_SIEM_CONFIGURATION").HasKey(c => c.uuid);
            modelBuilder.Entity<ArchiveRepositoryTable>().ToTable("VALNEVO_SIEM_ARCHIVE_REPOSITORY").HasKey(c => c.uuid);
            modelBuilder.Entity<WaterMarkTable>().ToTable("VALNEVO_SIEM_WATERMARK").HasKey(c => c.uuid);

            // HasRequired makes mother_uuid a non-nullable key to an existing parent row, and
            // WithMany fills the parent's perfdayvalues and policyparams collections.
            modelBuilder.Entity<PerfDayValueTable>().HasRequired(s => s.parent).WithMany(s => s.perfdayvalues).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<PolicyParamTable>().HasRequired(s => s.parent).WithMany(s => s.policyparams).HasForeignKey(s => s.mother_uuid);
        }
    }
}
