/*
 * Declares the abstract Entity Framework context whose DbSet properties expose the Atlas tables.
 * Contexts for each database engine derive from it and pass their connection string through the
 * protected constructor. That constructor can send each piece of text Entity Framework writes to
 * one shared log4net logger. The audit part of this partial class wraps SaveChanges for every
 * derived context.
 */
using System.Data.Entity;
using System.Reflection;
using PelvatraAtlas_DATA.Models;
using log4net;

namespace PelvatraAtlas_DATA
{
    /// <summary>
    /// The tables of the Pelvatra Atlas database. Each database engine has a context deriving
    /// from this one that maps them.
    /// </summary>
    public abstract partial class PelvatraAtlas_DataContext : DbContext
    {
        /// <summary>
        /// A static field initializer runs in this class's type initializer, so the logger is
        /// always named after PelvatraAtlas_DataContext, even for derived contexts, and all
        /// instances share it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <param name="bLog">Logs the SQL that Entity Framework sends</param>
        protected PelvatraAtlas_DataContext(string connectionString, bool bLog)
            : base(connectionString)
        {
            // The lambda passes on everything Entity Framework writes, such as SQL text and
            // timings, at Debug level. Those lines reach a file only when the log4net level allows
            // Debug, so setting bLog alone may show nothing.
            if (bLog)
                Database.Log = m => log.Debug(m);
        }

        /// <summary>
        /// DbContext fills in these public settable DbSet properties while the context is
        /// constructed, so derived contexts can query through them without creating them first.
        /// </summary>
        public DbSet<DeviceConfigurationTable> deviceconfigurations { get; set; }
        public DbSet<EAPObjectRuleTable> eapobjectrules { get; set; }
        public DbSet<EAPObjectTable> eapobjects { get; set; }
        public DbSet<EntityApplicationTable> entityapplications { get; set; }
        public DbSet<EntityAzureTable> entityazures { get; set; }
        public DbSet<EntityDependencyTable> entitydependencys { get; set; }
        public DbSet<EntityExchangeTable> entityexchanges { get; set; }
        public DbSet<EntityExtendedPropertyTable> entityextendedpropertys { get; set; }
        public DbSet<EntityLicensedProductTable> entitylicensedproducts { get; set; }
        public DbSet<EntityOracleOtherInstanceTable> entityoracleotherinstances { get; set; }
        public DbSet<EntityOracleTable> entityoracles { get; set; }
        public DbSet<EntityPreferredEngineTable> entitypreferredengines { get; set; }
        public DbSet<EntityRoleTable> entityroles { get; set; }
        public DbSet<EntitySQLOtherInstanceTable> entitysqlotherinstances { get; set; }
        public DbSet<EntitySQLTable> entitysqls { get; set; }
        public DbSet<EntitySnmpTable> entitysnmps { get; set; }
        public DbSet<EntityTable> entitys { get; set; }
        public DbSet<InternetObjectUrlsTable> internetobjecturlss { get; set; }
        public DbSet<IpDeviceBackupTable> ipdevicebackups { get; set; }
        public DbSet<IpDeviceConsoleTable> ipdeviceconsoles { get; set; }
        public DbSet<IpDeviceNeighborTable> ipdeviceneighbors { get; set; }
        public DbSet<IpDevicePortTable> ipdeviceports { get; set; }
        public DbSet<MonitoringGroupTable> monitoringgroups { get; set; }
        public DbSet<NetworkGroupExtendedPropertyTable> networkgroupextendedpropertys { get; set; }
        public DbSet<NetworkGroupPreferredEngineTable> networkgrouppreferredengines { get; set; }
        public DbSet<NetworkGroupTable> networkgroups { get; set; }
        public DbSet<OmegaCredentialTable> omegacredentials { get; set; }
        public DbSet<OmegaKnownApplicationTable> omegaknownapplications { get; set; }
    }
}
