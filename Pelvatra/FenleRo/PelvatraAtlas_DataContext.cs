/*
 * Builds the Entity Framework model over a SQLite database for the Atlas tables. It extends the
 * shared data context from PelvatraAtlas_DATA and takes its provider setup from the RalriTor
 * configuration type named in the attribute. OnModelCreating maps each model class onto its table,
 * renames the properties whose columns carry other names, and stores two class hierarchies,
 * entities and credentials, each in one table told apart by a DISCRIMINATOR string. Child tables
 * are then tied to their parents either one-to-many through mother_uuid or one-to-one through a
 * shared key. Entity Framework runs OnModelCreating when it first builds the model for this
 * context type and reuses that model afterwards.
 */
using System.Data.Entity;
using RalriTor;
using PelvatraAtlas_DATA.Models;

namespace FenleRo
{
    /// <summary>
    /// The Pelvatra Atlas tables of a SQLite database.
    /// </summary>
    [DbConfigurationType(@"RalriTor.SqliteDbConfiguration, RalriTor")]
    public class PelvatraAtlas_DataContext : global::PelvatraAtlas_DATA.PelvatraAtlas_DataContext
    {
        /// <summary>
        /// connectionString and bLog go unchanged to the base context. SetInitializer applies to
        /// the whole PelvatraAtlas_DataContext type rather than to this instance, so every instance
        /// shares the null initializer.
        /// </summary>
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
            // The base configuration runs first; the calls below come after it, so for any setting
            // both configure, the value given here is what the model keeps.
            base.OnModelCreating(modelBuilder);

            modelBuilder.MapRecordColumns(true);

            // The tables of some classes come from a TableName member of the model class, and
            // others are literal names; either way a name must match a table that exists in the
            // database, or queries on that set fail.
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
            // EntityTable gets only its key here. Its table is set inside the base Map call below,
            // which in a table-per-hierarchy mapping fixes the table for every listed subclass.
            modelBuilder.Entity<EntityTable>().HasKey(c => c.uuid);
            // Only these two EntityTable properties differ from their column names; each other
            // property reads the column of its own name.
            modelBuilder.Entity<EntityTable>().Property(c => c.HostingEnv).HasColumnName("HOSTING_ENVIRONMENT");
            modelBuilder.Entity<EntityTable>().Property(c => c.alternative_ipaddress).HasColumnName("IP_ADDRESS");
            // Every subclass listed shares EntityTable's table, and a row's DISCRIMINATOR picks
            // the class loaded. For example, a row holding "unixserver" becomes a UnixServerTable,
            // and saving a new IpDeviceTable writes "ipdevice". Because the base itself is mapped
            // to "entity", plain EntityTable rows are valid too. Adding a subclass needs its own
            // Map with a new value here.
            modelBuilder.Entity<EntityTable>()
                .Map(m => { m.ToTable(EntityTable.TableName); m.Requires("DISCRIMINATOR").HasValue("entity"); })
                .Map<WindowServerTable>(m => m.Requires("DISCRIMINATOR").HasValue("windowserver"))
                .Map<UnixServerTable>(m => m.Requires("DISCRIMINATOR").HasValue("unixserver"))
                .Map<IpDeviceTable>(m => m.Requires("DISCRIMINATOR").HasValue("ipdevice"))
                .Map<AS400ServerTable>(m => m.Requires("DISCRIMINATOR").HasValue("as400server"))
                .Map<XenServerTable>(m => m.Requires("DISCRIMINATOR").HasValue("xenserver"))
                .Map<WindowClusterTable>(m => m.Requires("DISCRIMINATOR").HasValue("windowcluster"))
                .Map<PrinterQueueTable>(m => m.Requires("DISCRIMINATOR").HasValue("printerqueue"))
                .Map<VMwareObjectTable>(m => m.Requires("DISCRIMINATOR").HasValue("vmwareobject"))
                .Map<InternetObjectTable>(m => m.Requires("DISCRIMINATOR").HasValue("internetobject"))
                .Map<Office365Table>(m => m.Requires("DISCRIMINATOR").HasValue("office365"))
                .Map<AzureSQLMITable>(m => m.Requires("DISCRIMINATOR").HasValue("azuresqlmi"))
                .Map<LinkTable>(m => m.Requires("DISCRIMINATOR").HasValue("link"))
                .Map<EAPTable>(m => m.Requires("DISCRIMINATOR").HasValue("eap"))
                .Map<GenericObjectTable>(m => m.Requires("DISCRIMINATOR").HasValue("genericobject"));
            // Several subclasses each have a property named type. Since they share one table, each
            // is given its own column (CLUSTER_TYPE, VMWARE_TYPE, INTERNET_OBJECT_TYPE) rather
            // than one shared TYPE column.
            modelBuilder.Entity<WindowClusterTable>().Property(c => c.type).HasColumnName("CLUSTER_TYPE");
            modelBuilder.Entity<VMwareObjectTable>().Property(c => c.type).HasColumnName("VMWARE_TYPE");
            // LogonOption exists only on VMware objects, but its column keeps an ESX_ prefix.
            modelBuilder.Entity<VMwareObjectTable>().Property(c => c.LogonOption).HasColumnName("ESX_LOGON_OPTION");
            modelBuilder.Entity<InternetObjectTable>().Property(c => c.type).HasColumnName("INTERNET_OBJECT_TYPE");
            // Internet object URLs take their table name from the model class, like the first
            // three entities above.
            modelBuilder.Entity<InternetObjectUrlsTable>().ToTable(InternetObjectUrlsTable.TableName).HasKey(c => c.uuid);
            modelBuilder.Entity<IpDeviceBackupTable>().ToTable("VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP").HasKey(c => c.uuid);
            modelBuilder.Entity<IpDeviceConsoleTable>().ToTable("VALNEVO_CMDBX_ENTITY_DEVICE_CONSOLE").HasKey(c => c.uuid);
            modelBuilder.Entity<IpDeviceNeighborTable>().ToTable("VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR").HasKey(c => c.uuid);
            modelBuilder.Entity<IpDevicePortTable>().ToTable("VALNEVO_CMDBX_ENTITY_DEVICE_PORT").HasKey(c => c.uuid);
            modelBuilder.Entity<MonitoringGroupTable>().ToTable("VALNEVO_MONITORING_GROUP").HasKey(c => c.uuid);
            // The two node strings are stored as NODES and EXCLUDE_NODES; the _string suffix of
            // the properties does not appear in the column names.
            modelBuilder.Entity<MonitoringGroupTable>().Property(c => c.include_nodes_string).HasColumnName("NODES");
            modelBuilder.Entity<MonitoringGroupTable>().Property(c => c.exclude_nodes_string).HasColumnName("EXCLUDE_NODES");
            modelBuilder.Entity<NetworkGroupExtendedPropertyTable>().ToTable("VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY").HasKey(c => c.uuid);
            modelBuilder.Entity<NetworkGroupPreferredEngineTable>().ToTable("VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE").HasKey(c => c.uuid);
            modelBuilder.Entity<NetworkGroupTable>().ToTable("VALNEVO_NETWORK_GROUP").HasKey(c => c.uuid);
            // Credentials follow the same pattern as entities: the key is set here, and the base
            // Map below fixes the one table and the "omegacredential" value for plain credential
            // rows.
            modelBuilder.Entity<OmegaCredentialTable>().HasKey(c => c.uuid);
            // A row's DISCRIMINATOR picks the credential class. For example, "omegacredentialsnmp"
            // loads an OmegaCredentialSnmpTable, and the base value "omegacredential" loads a
            // plain OmegaCredentialTable.
            modelBuilder.Entity<OmegaCredentialTable>()
                .Map(m => { m.ToTable(OmegaCredentialTable.TableName); m.Requires("DISCRIMINATOR").HasValue("omegacredential"); })
                .Map<OmegaCredentialPasswordTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegacredentialpassword"))
                .Map<OmegaCredentialVMwareTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegacredentialvmware"))
                .Map<OmegaCredentialXenTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegacredentialxen"))
                .Map<OmegaCredentialAzureTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegacredentialazure"))
                .Map<OmegaCredentialHyperVTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegacredentialhyperv"))
                .Map<OmegaCredentialSnmpTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegacredentialsnmp"));
            // All credential kinds share one table, so properties with the same meaning get a
            // prefix per kind: logon becomes USER_LOGON, VM_LOGON, XEN_LOGON or HYPERV_LOGON. This
            // keeps one kind's value from landing in another kind's column.
            modelBuilder.Entity<OmegaCredentialPasswordTable>().Property(c => c.logon).HasColumnName("USER_LOGON");
            modelBuilder.Entity<OmegaCredentialPasswordTable>().Property(c => c.password).HasColumnName("USER_PASSWORD");
            modelBuilder.Entity<OmegaCredentialVMwareTable>().Property(c => c.logon).HasColumnName("VM_LOGON");
            modelBuilder.Entity<OmegaCredentialVMwareTable>().Property(c => c.password).HasColumnName("VM_PASSWORD");
            // Port appears on the VMware, Xen and SNMP kinds, and each kind stores it in its own
            // prefixed column: VM_PORT, XEN_PORT and SNMP_PORT.
            modelBuilder.Entity<OmegaCredentialVMwareTable>().Property(c => c.port).HasColumnName("VM_PORT");
            modelBuilder.Entity<OmegaCredentialVMwareTable>().Property(c => c.bNoHttps).HasColumnName("VM_NO_HTTPS");
            modelBuilder.Entity<OmegaCredentialVMwareTable>().Property(c => c.VCenter).HasColumnName("VM_VCENTER");
            modelBuilder.Entity<OmegaCredentialXenTable>().Property(c => c.Logon).HasColumnName("XEN_LOGON");
            modelBuilder.Entity<OmegaCredentialXenTable>().Property(c => c.Password).HasColumnName("XEN_PASSWORD");
            modelBuilder.Entity<OmegaCredentialXenTable>().Property(c => c.XenServer).HasColumnName("XEN_XENSERVER");
            modelBuilder.Entity<OmegaCredentialXenTable>().Property(c => c.Port).HasColumnName("XEN_PORT");
            // The Azure credential has no logon or password mapping here; its three identifying
            // values go to AZ_ prefixed columns.
            modelBuilder.Entity<OmegaCredentialAzureTable>().Property(c => c.ApplicationId).HasColumnName("AZ_APPLICATIONID");
            modelBuilder.Entity<OmegaCredentialAzureTable>().Property(c => c.DirectoryId).HasColumnName("AZ_DIRECTORYID");
            modelBuilder.Entity<OmegaCredentialAzureTable>().Property(c => c.CertificateThumbPrint).HasColumnName("AZ_CERTIFICATETHUMBPRINT");
            modelBuilder.Entity<OmegaCredentialHyperVTable>().Property(c => c.Logon).HasColumnName("HYPERV_LOGON");
            modelBuilder.Entity<OmegaCredentialHyperVTable>().Property(c => c.Password).HasColumnName("HYPERV_PASSWORD");
            modelBuilder.Entity<OmegaCredentialHyperVTable>().Property(c => c.HyperVHost).HasColumnName("HYPERV_HYPERVHOST");
            modelBuilder.Entity<OmegaCredentialHyperVTable>().Property(c => c.bPSHttps).HasColumnName("HYPERV_PS_HTTPS");
            modelBuilder.Entity<OmegaCredentialHyperVTable>().Property(c => c.PSPort).HasColumnName("HYPERV_PS_PORT");
            // The SNMP kind repeats SNMP in some column names (SNMP_SNMP_VERSION, SNMP_SNMPUSER);
            // those exact names are the ones read and written.
            modelBuilder.Entity<OmegaCredentialSnmpTable>().Property(c => c.version).HasColumnName("SNMP_SNMP_VERSION");
            modelBuilder.Entity<OmegaCredentialSnmpTable>().Property(c => c.Community).HasColumnName("SNMP_COMMUNITY");
            modelBuilder.Entity<OmegaCredentialSnmpTable>().Property(c => c.SnmpUser).HasColumnName("SNMP_SNMPUSER");
            modelBuilder.Entity<OmegaCredentialSnmpTable>().Property(c => c.SnmpAuthPassword).HasColumnName("SNMP_SNMPAUTHPASSWORD");
            modelBuilder.Entity<OmegaCredentialSnmpTable>().Property(c => c.SnmpEncryptPassword).HasColumnName("SNMP_SNMPENCRYPTPASSWORD");
            modelBuilder.Entity<OmegaCredentialSnmpTable>().Property(c => c.AuthenticationProtocol).HasColumnName("SNMP_AUTHENTICATIONPROTOCOL");
            modelBuilder.Entity<OmegaCredentialSnmpTable>().Property(c => c.EncryptionAlgorithm).HasColumnName("SNMP_ENCRYPTIONALGORITHM");
            modelBuilder.Entity<OmegaCredentialSnmpTable>().Property(c => c.Port).HasColumnName("SNMP_PORT");
            // The known application table is the last table mapping and has no relationship
            // configured below.
            modelBuilder.Entity<OmegaKnownApplicationTable>().ToTable("VALNEVO_KNOWN_APPLICATION").HasKey(c => c.uuid);

            // HasRequired plus WithMany plus HasForeignKey makes a one-to-many: each child needs a
            // parent whose uuid equals its mother_uuid, and the parent exposes the children
            // through the named collection.
            modelBuilder.Entity<EAPObjectRuleTable>().HasRequired(s => s.parent).WithMany(s => s.eapobjectrules).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EAPObjectTable>().HasRequired(s => s.parent).WithMany(s => s.eapobjects).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntityApplicationTable>().HasRequired(s => s.parent).WithMany(s => s.entityapplications).HasForeignKey(s => s.mother_uuid);
            // WithOptional without a foreign key makes a one-to-one in which the child's own key
            // uuid also serves as the foreign key. An EntityAzureTable row therefore has the same
            // uuid as its entity, and an entity has at most one.
            modelBuilder.Entity<EntityAzureTable>().HasRequired(s => s.parent).WithOptional(s => s.entityazure);
            modelBuilder.Entity<EntityDependencyTable>().HasRequired(s => s.parent).WithMany(s => s.entitydependencys).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntityExchangeTable>().HasRequired(s => s.parent).WithOptional(s => s.entityexchange);
            modelBuilder.Entity<EntityExtendedPropertyTable>().HasRequired(s => s.parent).WithMany(s => s.entityextendedpropertys).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntityLicensedProductTable>().HasRequired(s => s.parent).WithMany(s => s.entitylicensedproducts).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntityOracleOtherInstanceTable>().HasRequired(s => s.parent).WithMany(s => s.entityoracleotherinstances).HasForeignKey(s => s.mother_uuid);
            // Oracle, SQL Server and SNMP parameters follow the same one-to-one rule as Azure and
            // Exchange: one row per entity, keyed by the entity's uuid. The Oracle and SQL
            // other-instance tables are one-to-many through mother_uuid instead.
            modelBuilder.Entity<EntityOracleTable>().HasRequired(s => s.parent).WithOptional(s => s.entityoracle);
            modelBuilder.Entity<EntityPreferredEngineTable>().HasRequired(s => s.parent).WithMany(s => s.entitypreferredengines).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntityRoleTable>().HasRequired(s => s.parent).WithMany(s => s.entityroles).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntitySQLOtherInstanceTable>().HasRequired(s => s.parent).WithMany(s => s.entitysqlotherinstances).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<EntitySQLTable>().HasRequired(s => s.parent).WithOptional(s => s.entitysql);
            modelBuilder.Entity<EntitySnmpTable>().HasRequired(s => s.parent).WithOptional(s => s.entitysnmp);
            modelBuilder.Entity<InternetObjectUrlsTable>().HasRequired(s => s.parent).WithMany(s => s.internetobjecturlss).HasForeignKey(s => s.mother_uuid);
            // Device backup and console are one-to-one and share the parent's uuid, while
            // neighbors and ports below are one-to-many through mother_uuid.
            modelBuilder.Entity<IpDeviceBackupTable>().HasRequired(s => s.parent).WithOptional(s => s.ipdevicebackup);
            modelBuilder.Entity<IpDeviceConsoleTable>().HasRequired(s => s.parent).WithOptional(s => s.ipdeviceconsole);
            modelBuilder.Entity<IpDeviceNeighborTable>().HasRequired(s => s.parent).WithMany(s => s.ipdeviceneighbors).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<IpDevicePortTable>().HasRequired(s => s.parent).WithMany(s => s.ipdeviceports).HasForeignKey(s => s.mother_uuid);
            modelBuilder.Entity<NetworkGroupExtendedPropertyTable>().HasRequired(s => s.parent).WithMany(s => s.networkgroupextendedpropertys).HasForeignKey(s => s.mother_uuid);
            // Network group children use the same one-to-many form as the entity children, with
            // the parent's uuid stored in mother_uuid.
            modelBuilder.Entity<NetworkGroupPreferredEngineTable>().HasRequired(s => s.parent).WithMany(s => s.networkgrouppreferredengines).HasForeignKey(s => s.mother_uuid);
        }
    }
}
