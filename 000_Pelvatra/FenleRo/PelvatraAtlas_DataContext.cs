using System.Data.Entity;
using PelvatraAtlas_DATA.Models;

namespace FenleRo
{
    /// <summary>
    /// The Pelvatra Atlas tables of a SQLite database.
    /// </summary>
    [DbConfigurationType(@"RalriTor.SqliteDbConfiguration, RalriTor")]
    public class PelvatraAtlas_DataContext : global::PelvatraAtlas_DATA.PelvatraAtlas_DataContext
    {
        public PelvatraAtlas_DataContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // Only the Prepare*Table classes create the schema; Entity Framework never does.
            Database.SetInitializer<PelvatraAtlas_DataContext>(null);
        }

        /// <summary>
        /// Maps every entity onto its SQLite table. A property takes the column of its own name
        /// (SQLite compares names without case), so only other names are given.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            modelBuilder.ComplexType<record_header>().Property(c => c.create_time_utc).HasColumnName("CREATE_TIME_UTC");
            modelBuilder.ComplexType<record_header>().Property(c => c.create_user).HasColumnName("CREATE_USER");
            modelBuilder.ComplexType<record_header>().Property(c => c.create_machine).HasColumnName("CREATE_MACHINE");
            modelBuilder.ComplexType<record_header>().Property(c => c.create_domain).HasColumnName("CREATE_DOMAIN");
            modelBuilder.ComplexType<record_header>().Property(c => c.modify_time_utc).HasColumnName("MODIFY_TIME_UTC");
            modelBuilder.ComplexType<record_header>().Property(c => c.modify_user).HasColumnName("MODIFY_USER");
            modelBuilder.ComplexType<record_header>().Property(c => c.modify_machine).HasColumnName("MODIFY_MACHINE");
            modelBuilder.ComplexType<record_header>().Property(c => c.modify_domain).HasColumnName("MODIFY_DOMAIN");
            modelBuilder.ComplexType<record_header>().Property(c => c.md5_checksum).HasColumnName("MD5_CHECKSUM");
            modelBuilder.ComplexType<record_lock>().Property(c => c.status).HasColumnName("LOCK_STATUS");
            modelBuilder.ComplexType<record_lock>().Property(c => c.component).HasColumnName("LOCK_COMPONENT");
            modelBuilder.ComplexType<record_lock>().Property(c => c.user_type).HasColumnName("LOCK_USER_TYPE");
            modelBuilder.ComplexType<record_lock>().Property(c => c.user).HasColumnName("LOCK_USER");
            modelBuilder.ComplexType<record_lock>().Property(c => c.domain).HasColumnName("LOCK_DOMAIN");
            modelBuilder.ComplexType<record_lock>().Property(c => c.machine).HasColumnName("LOCK_MACHINE");
            modelBuilder.ComplexType<record_lock>().Property(c => c.module).HasColumnName("LOCK_MODULE");
            modelBuilder.ComplexType<record_lock>().Property(c => c.process_id).HasColumnName("LOCK_PROCESS_ID");
            modelBuilder.ComplexType<record_lock>().Property(c => c.thread_id).HasColumnName("LOCK_THREAD_ID");
            modelBuilder.ComplexType<record_lock>().Property(c => c.lock_time_utc).HasColumnName("LOCK_TIME_UTC");

            modelBuilder.Entity<DeviceConfigurationTable>().ToTable(DeviceConfigurationTable.TableName).HasKey(c => c.uuid);
            modelBuilder.Entity<EAPObjectRuleTable>().ToTable(EAPObjectRuleTable.TableName).HasKey(c => c.uuid);
            modelBuilder.Entity<EAPObjectTable>().ToTable(EAPObjectTable.TableName).HasKey(c => c.uuid);
            modelBuilder.Entity<EntityApplicationTable>().ToTable("VALNEVO_CMDBX_ENTITY_APPLICATION").HasKey(c => c.uuid);
            modelBuilder.Entity<EntityAzureTable>().ToTable("VALNEVO_CMDBX_ENTITY_AZURE_PARAMS").HasKey(c => c.uuid);
            modelBuilder.Entity<EntityDependencyTable>().ToTable("VALNEVO_CMDBX_ENTITY_DEPENDENCY").HasKey(c => c.uuid);
            modelBuilder.Entity<EntityExchangeTable>().ToTable("VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS").HasKey(c => c.uuid);
            modelBuilder.Entity<EntityExtendedPropertyTable>().ToTable("VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY").HasKey(c => c.uuid);
            modelBuilder.Entity<EntityLicensedProductTable>().ToTable("VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT").HasKey(c => c.uuid);
            modelBuilder.Entity<EntityOracleOtherInstanceTable>().ToTable("VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE").HasKey(c => c.uuid);
            modelBuilder.Entity<EntityOracleTable>().ToTable("VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS").HasKey(c => c.uuid);
            modelBuilder.Entity<EntityPreferredEngineTable>().ToTable("VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE").HasKey(c => c.uuid);
            modelBuilder.Entity<EntityRoleTable>().ToTable("VALNEVO_CMDBX_ENTITY_ROLE").HasKey(c => c.uuid);
            modelBuilder.Entity<EntitySQLOtherInstanceTable>().ToTable("VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE").HasKey(c => c.uuid);
            modelBuilder.Entity<EntitySQLTable>().ToTable("VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS").HasKey(c => c.uuid);
            modelBuilder.Entity<EntitySnmpTable>().ToTable("VALNEVO_CMDBX_ENTITY_SNMP_PARAMS").HasKey(c => c.uuid);
            modelBuilder.Entity<EntityTable>().ToTable(EntityTable.TableName).HasKey(c => c.uuid);
            modelBuilder.Entity<EntityTable>().Property(c => c.HostingEnv).HasColumnName("HOSTING_ENVIRONMENT");
            modelBuilder.Entity<InternetObjectUrlsTable>().ToTable(InternetObjectUrlsTable.TableName).HasKey(c => c.uuid);
            modelBuilder.Entity<IpDeviceBackupTable>().ToTable("VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP").HasKey(c => c.uuid);
            modelBuilder.Entity<IpDeviceConsoleTable>().ToTable("VALNEVO_CMDBX_ENTITY_DEVICE_CONSOLE").HasKey(c => c.uuid);
            modelBuilder.Entity<IpDeviceNeighborTable>().ToTable("VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR").HasKey(c => c.uuid);
            modelBuilder.Entity<IpDevicePortTable>().ToTable("VALNEVO_CMDBX_ENTITY_DEVICE_PORT").HasKey(c => c.uuid);
            modelBuilder.Entity<MonitoringGroupTable>().ToTable("VALNEVO_MONITORING_GROUP").HasKey(c => c.uuid);
            modelBuilder.Entity<NetworkGroupExtendedPropertyTable>().ToTable("VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY").HasKey(c => c.uuid);
            modelBuilder.Entity<NetworkGroupPreferredEngineTable>().ToTable("VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE").HasKey(c => c.uuid);
            modelBuilder.Entity<NetworkGroupTable>().ToTable("VALNEVO_NETWORK_GROUP").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaCredentialTable>().ToTable(OmegaCredentialTable.TableName).HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaKnownApplicationTable>().ToTable("VALNEVO_KNOWN_APPLICATION").HasKey(c => c.uuid);

            modelBuilder.Entity<EAPObjectRuleTable>().HasRequired(s => s.parent).WithMany(s => s.eapobjectrules).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EAPObjectTable>().HasRequired(s => s.parent).WithMany(s => s.eapobjects).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntityApplicationTable>().HasRequired(s => s.parent).WithMany(s => s.entityapplications).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntityAzureTable>().HasRequired(s => s.parent).WithOptional(s => s.entityazure);
            modelBuilder.Entity<EntityDependencyTable>().HasRequired(s => s.parent).WithMany(s => s.entitydependencys).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntityExchangeTable>().HasRequired(s => s.parent).WithOptional(s => s.entityexchange);
            modelBuilder.Entity<EntityExtendedPropertyTable>().HasRequired(s => s.parent).WithMany(s => s.entityextendedpropertys).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntityLicensedProductTable>().HasRequired(s => s.parent).WithMany(s => s.entitylicensedproducts).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntityOracleOtherInstanceTable>().HasRequired(s => s.parent).WithMany(s => s.entityoracleotherinstances).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntityOracleTable>().HasRequired(s => s.parent).WithOptional(s => s.entityoracle);
            modelBuilder.Entity<EntityPreferredEngineTable>().HasRequired(s => s.parent).WithMany(s => s.entitypreferredengines).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntityRoleTable>().HasRequired(s => s.parent).WithMany(s => s.entityroles).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntitySQLOtherInstanceTable>().HasRequired(s => s.parent).WithMany(s => s.entitysqlotherinstances).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntitySQLTable>().HasRequired(s => s.parent).WithOptional(s => s.entitysql);
            modelBuilder.Entity<EntitySnmpTable>().HasRequired(s => s.parent).WithOptional(s => s.entitysnmp);
            modelBuilder.Entity<InternetObjectUrlsTable>().HasRequired(s => s.parent).WithMany(s => s.internetobjecturlss).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<IpDeviceBackupTable>().HasRequired(s => s.parent).WithOptional(s => s.ipdevicebackup);
            modelBuilder.Entity<IpDeviceConsoleTable>().HasRequired(s => s.parent).WithOptional(s => s.ipdeviceconsole);
            modelBuilder.Entity<IpDeviceNeighborTable>().HasRequired(s => s.parent).WithMany(s => s.ipdeviceneighbors).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<IpDevicePortTable>().HasRequired(s => s.parent).WithMany(s => s.ipdeviceports).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<NetworkGroupExtendedPropertyTable>().HasRequired(s => s.parent).WithMany(s => s.networkgroupextendedpropertys).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<NetworkGroupPreferredEngineTable>().HasRequired(s => s.parent).WithMany(s => s.networkgrouppreferredengines).HasForeignKey(s => s.mother_uuid);
        }
    }
}
