/*
 * Entity Framework model for the Pelvatra Omega tables in SQLite. The constructor switches off
 * schema initialization, and OnModelCreating runs the base model first, then MapRecordColumns,
 * then binds each entity to its table with uuid as the key. Two table-per-hierarchy groups each
 * share one table and tell their types apart by a DISCRIMINATOR column: network scans and baseline
 * rules. The final block ties each child entity to its parent through mother_uuid. Every table
 * name here must equal the one the Prepare*Table classes create, such as
 * VALNEVO_OMEGA_RELATOR_MGROUP, because Entity Framework is kept from creating tables.
 */
using System.Data.Entity;
using RalriTor;
using PelvatraOmega_DATA.Models;

namespace ElreRen
{
    /// <summary>
    /// The Pelvatra Omega tables of a SQLite database.
    /// </summary>
    [DbConfigurationType(@"RalriTor.SqliteDbConfiguration, RalriTor")]
    public class PelvatraOmega_DataContext : global::PelvatraOmega_DATA.PelvatraOmega_DataContext
    {
        /// <summary>
        /// With the initializer off, a missing table is first noticed when a query against it
        /// fails, so the schema has to exist before this context is used.
        /// </summary>
        public PelvatraOmega_DataContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // Only the Prepare*Table classes create the schema; Entity Framework never does.
            Database.SetInitializer<PelvatraOmega_DataContext>(null);
        }

        /// <summary>
        /// Maps every entity onto its SQLite table. A property takes the column of its own name
        /// (SQLite compares names without case), so only other names are given.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Runs first, so the table, key and relationship settings below are applied after
            // anything the base sets up.
            base.OnModelCreating(modelBuilder);

            // Called before the per-entity mappings; the calendar context makes the same call with
            // true instead.
            modelBuilder.MapRecordColumns(false);

            // Each table name string must match the created table letter for letter apart from
            // case; a misspelt name still builds here without error and only fails when a query
            // runs.
            modelBuilder.Entity<OmegaLicenseTable>().ToTable("VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaLicenseProductTable>().ToTable("VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSLAStatusTable>().ToTable("VALNEVO_OMEGA_SLA_STATUS").HasKey(c => c.uuid);
            // Entity and table names need not agree: OmegaRuleExecutionTable is stored in
            // VALNEVO_OMEGA_BAD_RULE_STAT.
            modelBuilder.Entity<OmegaRuleExecutionTable>().ToTable("VALNEVO_OMEGA_BAD_RULE_STAT").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaExcessiveAuditFailureTable>().ToTable("VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaDaughterTable>().ToTable("VALNEVO_OMEGA_DAUGHTER").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaAgentTable>().ToTable("VALNEVO_OMEGA_AGENT").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaConfigTable>().ToTable("VALNEVO_OMEGA_CONFIGURATION").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaTaskStateTable>().ToTable("VALNEVO_OMEGA_TASK_STATE").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaJobWatermarkTable>().ToTable("VALNEVO_OMEGA_JOBWATERMARK").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaExecJobTable>().ToTable("VALNEVO_OMEGA_EXECJOBS").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaRelatorTable>().ToTable("VALNEVO_OMEGA_RELATOR").HasKey(c => c.uuid);
            // This is the only explicit column name. folderPath differs from FOLDER_PATH by the
            // underscore and not just by case, so the name match that serves the other properties
            // would not find the column.
            modelBuilder.Entity<OmegaRelatorTable>().Property(c => c.folderPath).HasColumnName("FOLDER_PATH");
            modelBuilder.Entity<OmegaRelatorRuleTable>().ToTable("VALNEVO_OMEGA_RELATOR_RULE").HasKey(c => c.uuid);
            // PrepareOmegaRelatorChildTables creates these five child tables under the same names,
            // each with MOTHER_UUID declared as a cascading reference to VALNEVO_OMEGA_RELATOR.
            modelBuilder.Entity<OmegaRelatorMGroupTable>().ToTable("VALNEVO_OMEGA_RELATOR_MGROUP").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaRelatorScheduleTable>().ToTable("VALNEVO_OMEGA_RELATOR_SCHEDULE").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaRelatorEscalationTable>().ToTable("VALNEVO_OMEGA_RELATOR_ESCALATION").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaRelatorNotificationTable>().ToTable("VALNEVO_OMEGA_RELATOR_NOTIFICATION").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaRelatorAlertTable>().ToTable("VALNEVO_OMEGA_RELATOR_ALERT").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaWorkflowTable>().ToTable("VALNEVO_OMEGA_WORKFLOW").HasKey(c => c.uuid);
            // Table-per-hierarchy: the base scan type and six subtypes all live in
            // VALNEVO_OMEGA_NETWORK_SCAN, and DISCRIMINATOR picks the type each row loads as; for
            // example, 'omeganetworkscansnmp' loads as OmegaNetworkScanSnmpTable. The base value
            // 'omeganetworkscan' is also the column default in PrepareOmegaNetworkScanTable, so
            // the two strings have to change together. The subtype values must stay distinct from
            // one another.
            modelBuilder.Entity<OmegaNetworkScanTable>().HasKey(c => c.uuid)
                .Map(m => { m.ToTable("VALNEVO_OMEGA_NETWORK_SCAN"); m.Requires("DISCRIMINATOR").HasValue("omeganetworkscan"); })
                .Map<OmegaNetworkScanADTable>(m => m.Requires("DISCRIMINATOR").HasValue("omeganetworkscanad"))
                .Map<OmegaNetworkScanPrinterTable>(m => m.Requires("DISCRIMINATOR").HasValue("omeganetworkscanprinter"))
                .Map<OmegaNetworkScanClusterTable>(m => m.Requires("DISCRIMINATOR").HasValue("omeganetworkscancluster"))
                .Map<OmegaNetworkScanIPTable>(m => m.Requires("DISCRIMINATOR").HasValue("omeganetworkscanip"))
                .Map<OmegaNetworkScanSnmpTable>(m => m.Requires("DISCRIMINATOR").HasValue("omeganetworkscansnmp"))
                .Map<OmegaNetworkScanVimTable>(m => m.Requires("DISCRIMINATOR").HasValue("omeganetworkscanvim"));
            modelBuilder.Entity<OmegaReportTable>().ToTable("VALNEVO_OMEGA_REPORT").HasKey(c => c.uuid);
            // Device configuration backup tasks and their run instances use the ..._TASK and
            // ..._INSTANCE tables; the relationship block below links each instance row to a
            // parent through mother_uuid.
            modelBuilder.Entity<DeviceConfigurationExecJobTable>().ToTable("VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE").HasKey(c => c.uuid);
            modelBuilder.Entity<DeviceConfigurationTaskTable>().ToTable("VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaDaughterEventKeywordTable>().ToTable("VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaDaughterEventTable>().ToTable("VALNEVO_OMEGA_DAUGHTER_EVENT").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaEasyAutomatorTable>().ToTable("VALNEVO_OMEGA_EASY_AUTOMATOR").HasKey(c => c.uuid);
            // The only table in this model with a PELVATRA_ prefix instead of VALNEVO_; the string
            // must match the created table as it stands.
            modelBuilder.Entity<OmegaRDLTable>().ToTable("PELVATRA_OMEGA_RDL").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaReportColumnTable>().ToTable("VALNEVO_OMEGA_REPORT_COLUMN").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaReportGroupItemTable>().ToTable("VALNEVO_OMEGA_REPORT_GROUP_ITEM").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaReportGroupTable>().ToTable("VALNEVO_OMEGA_REPORT_GROUP").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaReportNodeTable>().ToTable("VALNEVO_OMEGA_REPORT_NODE").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaReportParamTable>().ToTable("VALNEVO_OMEGA_REPORT_PARAM").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaReportPerfTable>().ToTable("VALNEVO_OMEGA_REPORT_PERF_OBJECT").HasKey(c => c.uuid);
            modelBuilder.Entity<PendingUpdateTable>().ToTable("VALNEVO_PENDING_UPDATE").HasKey(c => c.uuid);
            modelBuilder.Entity<WindowsUpdateManagerTable>().ToTable("VALNEVO_OMEGA_WUS").HasKey(c => c.uuid);
            modelBuilder.Entity<WorkflowAuditTable>().ToTable("VALNEVO_OMEGA_WORKFLOW_AUDIT").HasKey(c => c.uuid);
            modelBuilder.Entity<WorkflowStepAuditTable>().ToTable("VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT").HasKey(c => c.uuid);
            modelBuilder.Entity<WorkflowStepMachineAuditTable>().ToTable("VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT").HasKey(c => c.uuid);
            modelBuilder.Entity<WorkflowStepMachineUpdateAuditTable>().ToTable("VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT").HasKey(c => c.uuid);
            // A second hierarchy: nineteen rule types share VALNEVO_OMEGA_BASELINE_RULE, each with
            // its own DISCRIMINATOR value, so a row holding 'omegaruledown' loads as
            // OmegaRuleDownTable. Only the subtypes get a value here. A new rule type needs its
            // own distinct value added to this chain, and Entity Framework cannot load a row whose
            // value does not appear in the chain.
            modelBuilder.Entity<OmegaBaselineRuleTable>().ToTable("VALNEVO_OMEGA_BASELINE_RULE").HasKey(c => c.uuid)
                .Map<OmegaRuleSLATable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegarulesla"); })
                .Map<OmegaRuleRegTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegarulereg"); })
                .Map<OmegaRulePrinterTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegaruleprinter"); })
                .Map<OmegaRuleAS400StatusTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegaruleas400status"); })
                .Map<OmegaRuleAS400PerfTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegaruleas400perf"); })
                .Map<OmegaRuleSSLCertTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegarulesslcert"); })
                .Map<OmegaRuleDownTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegaruledown"); })
                .Map<OmegaRuleServiceTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegaruleservice"); })
                .Map<OmegaRuleProcTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegaruleproc"); })
                .Map<OmegaRuleAS400TextTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegaruleas400text"); })
                .Map<OmegaRuleAS400MsgQTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegaruleas400msgq"); })
                .Map<OmegaRuleWUSTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegarulewus"); })
                .Map<OmegaRuleConnectTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegaruleconnect"); })
                .Map<OmegaRuleFileTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegarulefile"); })
                .Map<OmegaRuleCommandTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegarulecommand"); })
                .Map<OmegaRulePSTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegaruleps"); })
                .Map<OmegaRuleWMITable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegarulewmi"); })
                .Map<OmegaRuleUnixTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegaruleunix"); })
                .Map<OmegaRulePerfTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegaruleperf"); });
            // Child tables of the baseline rules; the relationship block below sets up their
            // parents.
            modelBuilder.Entity<OmegaRuleDownScriptTable>().ToTable("VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaRuleDownCascadeLogicTable>().ToTable("VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADE_LOGIC").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaRuleOneServiceTable>().ToTable("VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaRuleOneProcTable>().ToTable("VALNEVO_OMEGA_BASELINE_RULE_ONE_PROC").HasKey(c => c.uuid);
            // PrepareOmegaRuleTable accepts any table name, but this model reads OmegaRuleTable
            // only from VALNEVO_OMEGA_SNMP_RULE.
            modelBuilder.Entity<OmegaRuleTable>().ToTable("VALNEVO_OMEGA_SNMP_RULE").HasKey(c => c.uuid);

            // Each line below makes parent a required reference whose foreign key is mother_uuid,
            // and names the collection that holds the children on the parent side. Entity
            // Framework's cascade-delete convention for required one-to-many relationships applies
            // to all of them.
            modelBuilder.Entity<OmegaLicenseProductTable>().HasRequired(s => s.parent).WithMany(s => s.omegalicenseproducts).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaExecJobTable>().HasRequired(s => s.parent).WithMany(s => s.omegaexecjobs).HasForeignKey(s => s.mother_uuid);
            // The relator children here follow the same parent link as the ON DELETE CASCADE
            // foreign keys in their SQL scripts, so the model and the tables agree on how a child
            // points to its relator.
            modelBuilder.Entity<OmegaRelatorRuleTable>().HasRequired(s => s.parent).WithMany(s => s.omegarelatorrules).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaRelatorMGroupTable>().HasRequired(s => s.parent).WithMany(s => s.omegarelatormgroups).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaRelatorScheduleTable>().HasRequired(s => s.parent).WithMany(s => s.omegarelatorschedules).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaRelatorEscalationTable>().HasRequired(s => s.parent).WithMany(s => s.omegarelatorescalations).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaRelatorNotificationTable>().HasRequired(s => s.parent).WithMany(s => s.omegarelatornotifications).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaRelatorAlertTable>().HasRequired(s => s.parent).WithMany(s => s.omegarelatoralerts).HasForeignKey(s => s.mother_uuid);
            // Device configuration jobs, daughter event keywords and report group items are linked
            // to their parents the same way, through mother_uuid.
            modelBuilder.Entity<DeviceConfigurationExecJobTable>().HasRequired(s => s.parent).WithMany(s => s.deviceconfigurationexecjobs).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaDaughterEventKeywordTable>().HasRequired(s => s.parent).WithMany(s => s.omegadaughtereventkeywords).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaReportGroupItemTable>().HasRequired(s => s.parent).WithMany(s => s.omegareportgroupitems).HasForeignKey(s => s.mother_uuid);
            // Each audit child names its own collection on its parent through a lambda, so
            // renaming a collection property breaks this line at compile time rather than at run
            // time.
            modelBuilder.Entity<WorkflowStepAuditTable>().HasRequired(s => s.parent).WithMany(s => s.workflowstepaudits).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<WorkflowStepMachineAuditTable>().HasRequired(s => s.parent).WithMany(s => s.workflowstepmachineaudits).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<WorkflowStepMachineUpdateAuditTable>().HasRequired(s => s.parent).WithMany(s => s.workflowstepmachineupdateaudits).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaRuleDownScriptTable>().HasRequired(s => s.parent).WithMany(s => s.omegaruledownscripts).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaRuleDownCascadeLogicTable>().HasRequired(s => s.parent).WithMany(s => s.omegaruledowncascadelogics).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaRuleOneServiceTable>().HasRequired(s => s.parent).WithMany(s => s.omegaruleoneservices).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<OmegaRuleOneProcTable>().HasRequired(s => s.parent).WithMany(s => s.omegaruleoneprocs).HasForeignKey(s => s.mother_uuid);
        }
    }
}
