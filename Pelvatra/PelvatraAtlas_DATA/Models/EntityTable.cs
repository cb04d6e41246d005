/*
 * Maps one configuration node row: a generated uuid key, record_header and record_lock objects, a
 * RowVersion byte array, and a long flat list of columns for naming, grouping, scheduling, remote
 * access and per-platform connection settings. Classes such as WindowClusterTable and
 * VMwareObjectTable derive from it and add few or no columns. Related rows hang off it through
 * navigation properties: single references for settings kept once per entity and collections for
 * rows that repeat. calculateCheckSum passes the whole object to RecordHelper rather than a chosen
 * set of fields.
 */
using System;
using System.Collections.Generic;
using PelvatraCommon;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CMDBX_ENTITY.
    /// </summary>
    public class EntityTable
    {
        /// <summary>
        /// A const, so its value is compiled into every caller; changing it means rebuilding any
        /// assembly that reads it, not just this one.
        /// </summary>
        public const string TableName = "VALNEVO_CMDBX_ENTITY";

        /// <summary>
        /// Initialised with Guid.NewGuid(), so each new object gets a fresh random key at
        /// construction; any value assigned later, such as when an existing row is read into the
        /// object, replaces it. The other table classes here have no such initialiser.
        /// </summary>
        public Guid uuid { get; set; } = Guid.NewGuid();
        /// <summary>
        /// Both start as new instances, so a freshly built entity never exposes null here unless a
        /// caller assigns null.
        /// </summary>
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        /// <summary>
        /// Left null on a new object; nothing in this class sets or compares it.
        /// </summary>
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        /// <summary>
        /// entity_type and entity_subtype are free strings; the class checks them against no list
        /// of allowed values.
        /// </summary>
        public string entity_type { get; set; }
        public string entity_subtype { get; set; }
        /// <summary>
        /// Plain value types such as ping_blocked and monitor_level default to false or 0 on a new
        /// object, so an unset value reads the same as an explicit false or 0.
        /// </summary>
        public bool ping_blocked { get; set; }
        public int monitor_level { get; set; }
        public bool ignore_flag { get; set; }
        public bool critical_flag { get; set; }
        public int sysinfo_cache_minutes { get; set; }
        public string alias { get; set; }
        public string domain { get; set; }
        public string alternative_ipaddress { get; set; }
        public string FQDN { get; set; }
        public string serial_number { get; set; }
        public string category { get; set; }
        public string subcategory { get; set; }
        /// <summary>
        /// Nullable bools like is_workstation have three states: null, true and false. Code testing
        /// them must handle null; for example, is_workstation == true yields false when the value
        /// is null.
        /// </summary>
        public bool? is_workstation { get; set; }
        public string logon { get; set; }
        public string password { get; set; }
        public string Auth { get; set; }
        public int impersonation { get; set; }
        public bool? is_domain_controller { get; set; }
        public string OS { get; set; }
        public string service_pack { get; set; }
        public string version { get; set; }
        public bool? is_64_bit { get; set; }
        public string cpu { get; set; }
        /// <summary>
        /// processor, core and memory are nullable ints, so null means not recorded, which differs
        /// from 0.
        /// </summary>
        public int? processor { get; set; }
        public int? core { get; set; }
        public int? memory { get; set; }
        /// <summary>
        /// The _utc suffix is not enforced by the type; DateTime.Kind is whatever the assigning
        /// code supplies.
        /// </summary>
        public DateTime? hw_query_utc { get; set; }
        public string cluster { get; set; }
        public string default_alert { get; set; }
        public string default_email { get; set; }
        public string default_sms { get; set; }
        public string default_alert_executor { get; set; }
        public string network_group { get; set; }
        /// <summary>
        /// Ten numbered slots, group_1 to group_10, each an independent string; an eleventh would
        /// need a new property.
        /// </summary>
        public string group_1 { get; set; }
        public string group_2 { get; set; }
        public string group_3 { get; set; }
        public string group_4 { get; set; }
        public string group_5 { get; set; }
        public string group_6 { get; set; }
        public string group_7 { get; set; }
        public string group_8 { get; set; }
        public string group_9 { get; set; }
        public string group_10 { get; set; }
        public string datastore { get; set; }
        public string archive_repository { get; set; }
        public int tier { get; set; }
        /// <summary>
        /// Three slots, tag_1 to tag_3, following the same pattern as the groups.
        /// </summary>
        public string tag_1 { get; set; }
        public string tag_2 { get; set; }
        public string tag_3 { get; set; }
        public int level { get; set; }
        public string location { get; set; }
        public string contact { get; set; }
        /// <summary>
        /// tz is a string, while no_dst and tz_query_method default to false and 0.
        /// </summary>
        public string tz { get; set; }
        public bool no_dst { get; set; }
        public int tz_query_method { get; set; }
        public string associate_entity { get; set; }
        /// <summary>
        /// HostingEnv is an int defaulting to 0; Hosting further down is a separate string, and the
        /// class does not tie the two together.
        /// </summary>
        public int HostingEnv { get; set; }
        public string internal_name { get; set; }
        public string vm_objectid { get; set; }
        public string Hosting { get; set; }
        /// <summary>
        /// timeout and retry are plain ints, so a new entity starts at 0 for both; no bound is
        /// enforced here.
        /// </summary>
        public int timeout { get; set; }
        public int retry { get; set; }
        /// <summary>
        /// fn1 to fn3 are ints and fs1 to fs3 are strings; the class gives them no meaning beyond
        /// their types.
        /// </summary>
        public int fn1 { get; set; }
        public int fn2 { get; set; }
        public int fn3 { get; set; }
        public string fs1 { get; set; }
        public string fs2 { get; set; }
        public string fs3 { get; set; }
        public string owneraccounts { get; set; }
        /// <summary>
        /// suspension_mode defaults to 0. The two DateTime? bounds may each be null on their own,
        /// and nothing here checks that suspend_start_utc comes before suspend_until_utc.
        /// </summary>
        public int suspension_mode { get; set; }
        public DateTime? suspend_start_utc { get; set; }
        public DateTime? suspend_until_utc { get; set; }
        public bool suspension_collect_data { get; set; }
        public bool maintenance_use_local_tz { get; set; }
        public bool maintenance_collect_data { get; set; }
        /// <summary>
        /// The spelling maintenace is part of these property names, and any code that refers to
        /// them by name must match it. There are ten windows: this unnumbered set plus _1 to _9,
        /// each made of a start, an end and a calendar string, with no format checked here.
        /// </summary>
        public string maintenace_start { get; set; }
        public string maintenace_end { get; set; }
        public string maintenace_calendar { get; set; }
        public string maintenace_start_1 { get; set; }
        public string maintenace_end_1 { get; set; }
        public string maintenace_calendar_1 { get; set; }
        public string maintenace_start_2 { get; set; }
        public string maintenace_end_2 { get; set; }
        public string maintenace_calendar_2 { get; set; }
        public string maintenace_start_3 { get; set; }
        public string maintenace_end_3 { get; set; }
        public string maintenace_calendar_3 { get; set; }
        public string maintenace_start_4 { get; set; }
        public string maintenace_end_4 { get; set; }
        public string maintenace_calendar_4 { get; set; }
        public string maintenace_start_5 { get; set; }
        public string maintenace_end_5 { get; set; }
        public string maintenace_calendar_5 { get; set; }
        public string maintenace_start_6 { get; set; }
        public string maintenace_end_6 { get; set; }
        public string maintenace_calendar_6 { get; set; }
        public string maintenace_start_7 { get; set; }
        public string maintenace_end_7 { get; set; }
        public string maintenace_calendar_7 { get; set; }
        public string maintenace_start_8 { get; set; }
        public string maintenace_end_8 { get; set; }
        public string maintenace_calendar_8 { get; set; }
        public string maintenace_start_9 { get; set; }
        public string maintenace_end_9 { get; set; }
        public string maintenace_calendar_9 { get; set; }
        public string description { get; set; }
        public string folder_path { get; set; }
        public string NETBIOS { get; set; }
        public string ou { get; set; }
        /// <summary>
        /// The PowerShell, rdp and eventlog settings are nullable, so null marks a setting never
        /// given, separate from false or 0.
        /// </summary>
        public bool? ps_https { get; set; }
        public int? ps_port { get; set; }
        public bool? usewmi { get; set; }
        public string rdpauth { get; set; }
        public bool? rdpadminconsole { get; set; }
        public int? rdpport { get; set; }
        public bool? rdpusemstsc { get; set; }
        public string drives_not_monitored { get; set; }
        public int? eventlogapi { get; set; }
        public string fileauditpaths { get; set; }
        public string shareauditpaths { get; set; }
        public bool? correlateshareauditevent { get; set; }
        public bool? dedicatedprocess { get; set; }
        public int? kb5003635 { get; set; }
        public bool? is_vcenter { get; set; }
        /// <summary>
        /// The Unix connection settings begin here; like most later groups they are nullable, so
        /// unset values stay null.
        /// </summary>
        public int? comm_option { get; set; }
        public int? unix_port { get; set; }
        public string unix_rule_engine { get; set; }
        public string relay_hosts { get; set; }
        public bool? relay_host_sequential { get; set; }
        public int? unix_logon_option { get; set; }
        public bool? unix_use_plink { get; set; }
        public int? unix_ssh_timeout { get; set; }
        public string unix_ppk { get; set; }
        public string unix_plink_other_parameters { get; set; }
        public string logon_prompt { get; set; }
        public string password_prompt { get; set; }
        public string shell_prompt { get; set; }
        public string terminal_type { get; set; }
        public string extra_after_password { get; set; }
        public string initial_script { get; set; }
        public string dir_command { get; set; }
        public int? dir_column { get; set; }
        public string unix_elevate_password { get; set; }
        public bool? unix_dismiss_banner { get; set; }
        public string mac_address { get; set; }
        public string vendor { get; set; }
        public string make { get; set; }
        public string model { get; set; }
        public bool? ignore_disabled_port { get; set; }
        public bool? use_meraki_api_key { get; set; }
        public bool? ap { get; set; }
        public string wifi_script { get; set; }
        public string guest_ssids { get; set; }
        /// <summary>
        /// This and the other port fields are int?, holding either null or any int; no 1 to 65535
        /// range is checked.
        /// </summary>
        public int? as400_port { get; set; }
        public bool? use_utc { get; set; }
        public int? xen_port { get; set; }
        public string printer_computer { get; set; }
        public string printer_share_name { get; set; }
        public string printer_local_name { get; set; }
        public int? printer_method { get; set; }
        public bool? printer_ps_https { get; set; }
        public int? printer_ps_port { get; set; }
        public int? ssh_port { get; set; }
        public int? esx_ssh_timeout { get; set; }
        public string esx_ppk { get; set; }
        public bool? esx_use_plink { get; set; }
        public string esx_plink_other_parameters { get; set; }
        public int? internet_object_port { get; set; }
        public string internet_object_auth { get; set; }
        public string internet_object_ssl { get; set; }
        public string internet_object_service { get; set; }
        public string internet_object_email_address { get; set; }
        public string internet_object_url_proxy_server { get; set; }
        public int? internet_object_url_proxy_port { get; set; }
        public string internet_object_url_proxy_user { get; set; }
        public string internet_object_url_proxy_password { get; set; }
        public string internet_object_url_proxy_auth { get; set; }
        public string internet_object_url_proxy_ssl { get; set; }
        public bool? internet_object_url_proxy_auto_detect { get; set; }
        public bool? internet_object_accept_any_cert { get; set; }
        /// <summary>
        /// The only Guid? column in this class; it is null when not set.
        /// </summary>
        public Guid? object_type_uuid { get; set; }
        public string office365_global_admin { get; set; }
        public string office365_organization { get; set; }
        public string office365_sp_url { get; set; }
        public string office365_sku { get; set; }
        public int? office365_sku_enabled { get; set; }
        public int? sqlmi_logonoption { get; set; }
        public int? sqlmi_port { get; set; }
        public bool? sqlmi_publicendpoint { get; set; }
        public string sqlmi_endpointuri { get; set; }
        public string sqlmi_database { get; set; }
        public string sqlmi_subscription { get; set; }
        public string sqlmi_subscription_name { get; set; }
        /// <summary>
        /// Two endpoint slots, _1 and _2, each with a device, port and system_name string;
        /// devices_in_between is a single string.
        /// </summary>
        public string device_1 { get; set; }
        public string port_1 { get; set; }
        public string system_name_1 { get; set; }
        public string device_2 { get; set; }
        public string port_2 { get; set; }
        public string system_name_2 { get; set; }
        public string devices_in_between { get; set; }
        public string link_to_location { get; set; }
        public bool? device_neighbor_1 { get; set; }
        public bool? device_neighbor_2 { get; set; }
        public int? eap_option { get; set; }
        /// <summary>
        /// A nullable double, so null is distinct from a threshold of 0.0.
        /// </summary>
        public double? eap_threshold { get; set; }

        /// <summary>
        /// Collection navigations start as empty List instances, so a new entity can be enumerated
        /// or added to at once; a caller may still set them to null.
        /// </summary>
        public virtual ICollection<EAPObjectTable> eapobjects { get; set; } = new List<EAPObjectTable>();
        public virtual ICollection<EntityApplicationTable> entityapplications { get; set; } = new List<EntityApplicationTable>();
        /// <summary>
        /// Single-object navigations such as entityazure have no initialiser and stay null until
        /// assigned.
        /// </summary>
        public virtual EntityAzureTable entityazure { get; set; }
        public virtual ICollection<EntityDependencyTable> entitydependencys { get; set; } = new List<EntityDependencyTable>();
        public virtual EntityExchangeTable entityexchange { get; set; }
        public virtual ICollection<EntityExtendedPropertyTable> entityextendedpropertys { get; set; } = new List<EntityExtendedPropertyTable>();
        public virtual ICollection<EntityLicensedProductTable> entitylicensedproducts { get; set; } = new List<EntityLicensedProductTable>();
        public virtual EntityOracleTable entityoracle { get; set; }
        public virtual ICollection<EntityPreferredEngineTable> entitypreferredengines { get; set; } = new List<EntityPreferredEngineTable>();
        public virtual ICollection<EntityRoleTable> entityroles { get; set; } = new List<EntityRoleTable>();
        public virtual EntitySQLTable entitysql { get; set; }
        public virtual EntitySnmpTable entitysnmp { get; set; }
        public virtual ICollection<InternetObjectUrlsTable> internetobjecturlss { get; set; } = new List<InternetObjectUrlsTable>();
        public virtual IpDeviceBackupTable ipdevicebackup { get; set; }
        public virtual IpDeviceConsoleTable ipdeviceconsole { get; set; }
        public virtual ICollection<IpDeviceNeighborTable> ipdeviceneighbors { get; set; } = new List<IpDeviceNeighborTable>();
        public virtual ICollection<IpDevicePortTable> ipdeviceports { get; set; } = new List<IpDevicePortTable>();

        /// <summary>
        /// Which properties feed the result is decided by RecordHelper.CalculateCheckSum, not here;
        /// this method only hands it the whole object.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
