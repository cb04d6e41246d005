/*
 * Entity Framework context exposing the Omega tables as DbSet properties that callers query and
 * add rows to. Derived contexts call the protected constructor with a connection string, and the
 * other part of this partial class wraps SaveChanges between DbAudit.BeforeSave and
 * DbAudit.AfterSave. With bLog set, each SQL text Entity Framework produces is passed on to
 * log4net at debug level.
 */
using System.Data.Entity;
using System.Reflection;
using PelvatraOmega_DATA.Models;
using log4net;

namespace PelvatraOmega_DATA
{
    /// <summary>
    /// The tables of the Pelvatra Omega database. Each database engine has a context deriving
    /// from this one that maps them.
    /// </summary>
    public abstract partial class PelvatraOmega_DataContext : DbContext
    {
        /// <summary>
        /// One logger shared by all instances, named after the declaring type through reflection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <param name="bLog">Logs the SQL that Entity Framework sends</param>
        protected PelvatraOmega_DataContext(string connectionString, bool bLog)
            : base(connectionString)
        {
            // Without bLog, Database.Log stays unset and Entity Framework writes out no SQL; with
            // it, messages still appear only when log4net has debug enabled for this logger.
            if (bLog)
                Database.Log = m => log.Debug(m);
        }

        /// <summary>
        /// DbContext assigns each of these DbSet properties in its constructor, since they have
        /// public setters, so callers can use them without setting them first.
        /// </summary>
        public DbSet<OmegaLicenseTable> omegalicenses { get; set; }
        public DbSet<OmegaLicenseProductTable> omegalicenseproducts { get; set; }
        public DbSet<OmegaSLAStatusTable> omegaslastatuss { get; set; }
        public DbSet<OmegaRuleExecutionTable> omegaruleexecutions { get; set; }
        public DbSet<OmegaExcessiveAuditFailureTable> omegaexcessiveauditfailures { get; set; }
        public DbSet<OmegaDaughterTable> omegadaughters { get; set; }
        public DbSet<OmegaAgentTable> omegaagents { get; set; }
        public DbSet<OmegaConfigTable> omegaconfigs { get; set; }
        public DbSet<OmegaTaskStateTable> omegataskstates { get; set; }
        public DbSet<OmegaJobWatermarkTable> omegajobwatermarks { get; set; }
        public DbSet<OmegaExecJobTable> omegaexecjobs { get; set; }
        public DbSet<OmegaRelatorTable> omegarelators { get; set; }
        public DbSet<OmegaRelatorRuleTable> omegarelatorrules { get; set; }
        public DbSet<OmegaRelatorMGroupTable> omegarelatormgroups { get; set; }
        public DbSet<OmegaRelatorScheduleTable> omegarelatorschedules { get; set; }
        public DbSet<OmegaRelatorEscalationTable> omegarelatorescalations { get; set; }
        public DbSet<OmegaRelatorNotificationTable> omegarelatornotifications { get; set; }
        public DbSet<OmegaRelatorAlertTable> omegarelatoralerts { get; set; }
        public DbSet<OmegaWorkflowTable> omegaworkflows { get; set; }
        public DbSet<OmegaNetworkScanTable> omeganetworkscans { get; set; }
        public DbSet<OmegaReportTable> omegareports { get; set; }
        public DbSet<DeviceConfigurationExecJobTable> deviceconfigurationexecjobs { get; set; }
        public DbSet<DeviceConfigurationTaskTable> deviceconfigurationtasks { get; set; }
        public DbSet<OmegaDaughterEventKeywordTable> omegadaughtereventkeywords { get; set; }
        public DbSet<OmegaDaughterEventTable> omegadaughterevents { get; set; }
        public DbSet<OmegaEasyAutomatorTable> omegaeasyautomators { get; set; }
        public DbSet<OmegaRDLTable> omegardls { get; set; }
        public DbSet<OmegaReportColumnTable> omegareportcolumns { get; set; }
        public DbSet<OmegaReportGroupItemTable> omegareportgroupitems { get; set; }
        public DbSet<OmegaReportGroupTable> omegareportgroups { get; set; }
        public DbSet<OmegaReportNodeTable> omegareportnodes { get; set; }
        public DbSet<OmegaReportParamTable> omegareportparams { get; set; }
        public DbSet<OmegaReportPerfTable> omegareportperfs { get; set; }
        /// <summary>
        /// Pending updates and update manager rows hold the same update fields but live in separate
        /// sets.
        /// </summary>
        public DbSet<PendingUpdateTable> pendingupdates { get; set; }
        public DbSet<WindowsUpdateManagerTable> windowsupdatemanagers { get; set; }
        /// <summary>
        /// Each level of the workflow audit tree has its own set, so step, machine and update
        /// audits can be queried without going through their parent run.
        /// </summary>
        public DbSet<WorkflowAuditTable> workflowaudits { get; set; }
        public DbSet<WorkflowStepAuditTable> workflowstepaudits { get; set; }
        public DbSet<WorkflowStepMachineAuditTable> workflowstepmachineaudits { get; set; }
        public DbSet<WorkflowStepMachineUpdateAuditTable> workflowstepmachineupdateaudits { get; set; }
        public DbSet<OmegaBaselineRuleTable> omegabaselinerules { get; set; }
    }
}
