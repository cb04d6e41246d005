/*
 * Prepares the SQL databases during setup and validates license files before they are applied.
 * PrepareOmegaDatabase checks the Omega, SIEM and GSO databases and, when asked, clears their
 * tables. On a Primary engine it seeds baseline data, a sample archive repository, a customer
 * contact and the license row with its products, then checks and seeds each licensed SDK's
 * database through OmegaDomain. On every engine it then adds or refreshes the motor row for this
 * engine and sets cluster names. All state is shared through GlobalVariables, including the UI
 * callbacks that Initialize stores and every progress call reads with ?.Invoke.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.IO;

using Newtonsoft.Json;

using PelvatraCommon;
using PelvatraOmegaCommon;
using PelvatraOmegaRTInfo;
using PelvatraOmega_DAL;
using PelvatraOmega_DATA;
using PelvatraOmega_DATA.Models;
using PelvatraAtlas_DATA;
using PelvatraAtlas_DAL;

using PelvatraOmegaCore;
using PelvatraSetupCommon;
using PelvatraGSO_DAL;
using PelvatraGSO_DATA;
using PelvatraGSO_DATA.Models;


namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// The message goes either into g_OtherAppDomainMsg or to the progress callback, and is
        /// then written to log at the matching level. g_OtherAppDomainMsg is overwritten on each
        /// call, so it holds only the latest message.
        /// </summary>
        public static bool LogWebApiMessage(OmegaErrLevel level, string message, bool bOtherAppDomain)
        {
            // A message from another domain is only stored, never shown through the progress
            // callback.
            if (bOtherAppDomain)
                GlobalVariables.g_OtherAppDomainMsg = message;
            else
            {
                // In ACL mode nothing is shown, but the message is still logged below.
                if (!GlobalVariables.g_bRunACL)
                    GlobalVariables.g_fnShowProgress?.Invoke(0, message);
            }

            // Only the four listed levels are logged. Any other value falls through without a log
            // entry, though the message was still stored or shown above.
            switch (level)
            {
                case PelvatraCommon.OmegaErrLevel.level_info:
                    log.Info(message);
                    break;

                case PelvatraCommon.OmegaErrLevel.Warn:
                    log.Warn(message);
                    break;

                case PelvatraCommon.OmegaErrLevel.Error:
                    log.Error(message);
                    break;

                case PelvatraCommon.OmegaErrLevel.Fatal:
                    log.Fatal(message);
                    break;
            }

            // The result is always true, so a caller cannot detect a failure from it.
            return true;
        }

        /// <summary>
        /// Main-domain wrapper, used for messages raised by this setup code, such as the archive
        /// repository notice below.
        /// </summary>
        public static bool MainAppDomainLogWebApiMessage(OmegaErrLevel level, string message)
        {
            return LogWebApiMessage(level, message, false);
        }

        /// <summary>
        /// Other-domain wrapper; it is handed to DomainHost so that SDK domains report through it.
        /// </summary>
        public static bool OtherAppDomainLogWebApiMessage(OmegaErrLevel level, string message)
        {
            return LogWebApiMessage(level, message, true);
        }

        /// <summary>
        /// The order matters: databases are checked before any clear, the clears run before any
        /// seed, and the license row must exist before the SDK step reads it back.
        /// </summary>
        private static void PrepareOmegaDatabase(bool bResetData)
        {
            // Each progress call reports g_OrgProgessPer + ir. With g_OrgProgessPer = 40, every
            // call in this method reports 45.
            int ir = 5;

            // The callback receives a format string and its argument, so {0} becomes "Pelvatra
            // Omega Baseline".
            GlobalVariables.g_fnShowProgress?.Invoke(0, "Preparing SQL database ({0})...", "Pelvatra Omega Baseline");

            // The three stores are checked on both Primary and Secondary engines, whether or not a
            // reset follows.
            PelvatraOmega_COPIA.CheckDatabase();
            PelvatraSIEM_DAL.PelvatraSIEM_COPIA.CheckDatabase();
            PelvatraGSO_DAL.PelvatraGSO_COPIA.CheckDatabase();

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + ir);

            // A reset clears the motor table and five Omega tables. The archive repository,
            // customer and license rows are replaced further down, and only on a Primary engine.
            if (bResetData)
            {
                // With the motor table emptied, the lookup by EngineName further down finds
                // nothing, so a new motor row is inserted.
                PelvatraGSO_COPIA.ClearObjectDB<OmegaMotorTable>();

                PelvatraOmega_COPIA.ClearObjectDB<OmegaLicenseTable>();
                PelvatraOmega_COPIA.ClearObjectDB<OmegaDaughterTable>();
                PelvatraOmega_COPIA.ClearObjectDB<OmegaAgentTable>();
                PelvatraOmega_COPIA.ClearObjectDB<OmegaConfigTable>();
                PelvatraOmega_COPIA.ClearObjectDB<OmegaJobWatermarkTable>();

                GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + ir);
            }

            // Everything up to the cluster name choice runs only on a Primary engine. Other
            // engines get just the checks, the optional clears and the motor row.
            if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
            {
                // Seeding runs on a reset or an Upgrade. An Upgrade without a reset reseeds on top of
                // the existing data.
                bool bSeedPrimaryDatabase = (bResetData || GlobalVariables.g_operation == SetupOper.UPGRADE);
                if (bSeedPrimaryDatabase)
                {
                    // The same flag is handed to each seeder, so a seeder can tell a fresh
                    // database from an upgrade.
                    SeedOmegaBaslineDatabase(bResetData);
                    SeedReportTable(bResetData);
                    SeedPolicyTable(bResetData);
                    SeedUserTable(bResetData);

                    GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + ir);
                }


                // The table is cleared first, so after a reset it holds exactly one repository,
                // AR_DEMO, with a new uuid.
                if (bResetData)
                {
                    PelvatraSIEM_DAL.PelvatraSIEM_COPIA.ClearObjectDB<PelvatraSIEM_DATA.Models.ArchiveRepositoryTable>();

                    PelvatraSIEM_DAL.PelvatraSIEM_COPIA.Add(
                        new PelvatraSIEM_DATA.Models.ArchiveRepositoryTable()
                        {
                            uuid = Guid.NewGuid(),
                            name = "AR_DEMO",
                            sharding = 0,
                            sharding_unit = 1
                        });

                    // Logged through the main-domain wrapper, so the message is also shown on the
                    // progress display unless ACL mode is on.
                    MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, 
                        string.Format("Successfully inserted sample Archive Repository '{0}'", "AR_DEMO"));

                    GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + ir);
                }

                #region OmegaCustomerTable
                if (bResetData)
                {
                    // The contact comes from the Lite request or from the runtime license account.
                    // Spaces become underscores and the text is uppercased, so "site admin"
                    // becomes "SITE_ADMIN". A null contact would throw at Replace.
                    string customer_name = GlobalVariables.g_bLiteLicense? GlobalVariables.g_LiteRequest.contact : 
                        GlobalVariables.g_rt.account.contact;
                    customer_name = customer_name.Replace(' ', '_').ToUpper();
                    OmegaContactTable customer = new OmegaContactTable
                    {
                        uuid = Guid.NewGuid(),
                        name = customer_name
                    };

                    if (GlobalVariables.g_bLiteLicense)
                    {
                        customer.PointOfContact = GlobalVariables.g_LiteRequest.contact;
                        customer.ContactEmail = GlobalVariables.g_LiteRequest.email;
                        customer.SystemOwner = GlobalVariables.g_LiteRequest.company;
                    }
                    else
                    {
                        customer.PointOfContact = GlobalVariables.g_rt.account.contact;
                        customer.ContactEmail = GlobalVariables.g_rt.account.email;
                        customer.SystemOwner = GlobalVariables.g_rt.account.company;
                    }

                    // The row with the same name is deleted before the add, so repeated resets
                    // replace the customer rather than duplicating it.
                    PelvatraGSO_COPIA.Delete<OmegaContactTable>(m => m.name == customer_name);
                    PelvatraGSO_COPIA.Add(customer);

                    GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + ir);
                }
                #endregion

                #region OmegaLicenseTable and OmegaLicenseProductTable
                if (bResetData)
                {
                    // All license rows are removed, so the Add below leaves a single license. The
                    // SDK step later reads it with FirstOrDefault.
                    PelvatraOmega_COPIA.Delete<OmegaLicenseTable>(m => true);

                    OmegaLicenseTable license;
                    // A Lite license has no file, so an RTInfo is built in memory from the Lite
                    // request and the local machine. It expires 14 days ahead, truncated to the
                    // date: applied at 15:30 UTC on day D, it expires at 00:00 on day D+14.
                    if (GlobalVariables.g_bLiteLicense)
                    {
                        RTInfo ort = new RTInfo();
                        ort.create_time_utc = DateTime.UtcNow;
                        ort.keymaker = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
                        ort.workstation = System.Environment.MachineName;
                        ort.version = GlobalVariables.ProductVersion;

                        ort.account = new RTAccount();
                        ort.account.company = GlobalVariables.g_LiteRequest.company;
                        ort.account.contact = GlobalVariables.g_LiteRequest.contact;
                        ort.account.email = GlobalVariables.g_LiteRequest.email;

                        ort.license = new RTLicense
                        {
                            domain = System.Environment.UserDomainName,
                            server = System.Environment.MachineName,
                            licensePackage = "Pelvatra Omega Lite",
                            licenseTier = null,
                            expiration_utc = DateTime.UtcNow.AddDays(14).Date,
                            bProductKey = false,
                            bPelvatraReporterLicensed = false,
                            bPelvatraSIEMCompleteLicensed = false,
                            bDisableCallback = false
                        };

                        RTProduct rtProduct = new RTProduct() { name = "Pelvatra Omega Baseline", ip = 9999, internet_object = 1 };
                        ort.license.products.Add(rtProduct);
                        rtProduct = new RTProduct() { name = "Pelvatra Omega for SNMP", ip = 9999 };
                        ort.license.products.Add(rtProduct);
                        rtProduct = new RTProduct() { name = "Pelvatra Omega for Active Directory", windows = 1 };
                        ort.license.products.Add(rtProduct);

                        // The checksum is computed after every field and product is set, so any
                        // field added to ort must be assigned before this line.
                        ort.checksum = ort.CalcCheckSum();

                        license = new OmegaLicenseTable()
                        {
                            uuid = Guid.NewGuid(),
                            apply_license_time_utc = DateTime.UtcNow,
                            license_file_name = "Pelvatra Omega Lite",
                            licensed_domain = System.Environment.UserDomainName,
                            licensed_server = System.Environment.MachineName,
                            expiration_utc = DateTime.UtcNow.AddDays(14).Date,
                            is_lite_license = true,
                            is_production_license = false,
                            is_pelvatra_reporter_licensed = false,
                            is_pelvatra_siem_complete_licensed = false,
                            is_total_application_assurance_licensed = false,
                            cloud_subscription_size = null,
                            disable_callback = true,
                            company = ort.account.company,
                            contact = ort.account.contact,
                            email = ort.account.email,
                        };

                        // Type names are embedded and null members dropped. The JSON is then
                        // encrypted with RTInfo.RTSeed plus "@Lite" and stored in license.license,
                        // where the file-based path stores g_rt_value.
                        string json_text = JsonConvert.SerializeObject(ort, Formatting.Indented,
                            new JsonSerializerSettings
                            {
                                TypeNameHandling = TypeNameHandling.All,
                                NullValueHandling = NullValueHandling.Ignore,
                            });

                        license.license = CoreHelper.EncryptOrDecryptPassword(null,
                            json_text, true, RTInfo.RTSeed + "@Lite", true); ;

                        // product
                        license.omegalicenseproducts = new List<OmegaLicenseProductTable>();
                        // Baseline gets a null abbrev, so the SDK step below skips it. The SNMP
                        // and Active Directory rows have abbrevs and will each be loaded as an SDK
                        // domain.
                        OmegaLicenseProductTable licProduct = new OmegaLicenseProductTable()
                        {
                            uuid = Guid.NewGuid(),
                            mother_uuid = license.uuid,
                            name = "Pelvatra Omega Baseline",
                            abbrev = null,
                            ip = 20,
                            internet_object = 1
                        };
                        license.omegalicenseproducts.Add(licProduct);

                        licProduct = new OmegaLicenseProductTable()
                        {
                            uuid = Guid.NewGuid(),
                            mother_uuid = license.uuid,
                            name = "Pelvatra Omega for SNMP",
                            abbrev = "PelvatraOmegaforSNMP",
                            ip = 20
                        };
                        license.omegalicenseproducts.Add(licProduct);

                        licProduct = new OmegaLicenseProductTable()
                        {
                            uuid = Guid.NewGuid(),
                            mother_uuid = license.uuid,
                            name = "Pelvatra Omega for Active Directory",
                            abbrev = "PelvatraOmegaforActiveDirectory",
                            windows = 1
                        };
                        license.omegalicenseproducts.Add(licProduct);
                    }
                    else
                    {
                        // Non-Lite: the license row is copied field by field from g_rt, and the
                        // raw license value g_rt_value is stored as is.
                        List<VendorInfo> lstVendor = VendorInfo.GetVendors();

                        license = new OmegaLicenseTable()
                        {
                            uuid = Guid.NewGuid(),
                            apply_license_time_utc = DateTime.UtcNow,
                            license_file_name = Path.GetFileName(GlobalVariables.g_LicenseFileName),
                            licensed_domain = GlobalVariables.g_rt.license.domain,
                            licensed_server = GlobalVariables.g_rt.license.server,
                            licensed_package = GlobalVariables.g_rt.license.licensePackage,
                            licensed_tier = GlobalVariables.g_rt.license.licenseTier,
                            expiration_utc = GlobalVariables.g_rt.license.expiration_utc,
                            is_lite_license = false,
                            is_production_license = GlobalVariables.g_rt.license.bProductKey,
                            is_pelvatra_reporter_licensed = GlobalVariables.g_rt.license.bPelvatraReporterLicensed,
                            is_pelvatra_siem_complete_licensed = GlobalVariables.g_rt.license.bPelvatraSIEMCompleteLicensed,
                            is_total_application_assurance_licensed = GlobalVariables.g_rt.license.bTotalApplicationAssuranceLicensed,
                            cloud_subscription_size = GlobalVariables.g_rt.license.CloudSubscriptionSize,
                            disable_callback = GlobalVariables.g_rt.license.bDisableCallback,
                            company = GlobalVariables.g_rt.account.company,
                            contact = GlobalVariables.g_rt.account.contact,
                            email = GlobalVariables.g_rt.account.email,
                            phone = GlobalVariables.g_rt.account.phone,
                            address_1 = GlobalVariables.g_rt.account.address_1,
                            address_2 = GlobalVariables.g_rt.account.address_2,
                            city = GlobalVariables.g_rt.account.city,
                            zipcode = GlobalVariables.g_rt.account.zipcode,
                            state = GlobalVariables.g_rt.account.state,
                            country = GlobalVariables.g_rt.account.country,
                            salerep = GlobalVariables.g_rt.account.salerep,
                            license = GlobalVariables.g_rt_value
                        };

                        license.omegalicenseproducts = new List<OmegaLicenseProductTable>();

                        foreach (RTProduct product in GlobalVariables.g_rt.license.products)
                        {
                            // Vendors are matched by name, ignoring case. A product with no vendor
                            // entry is logged and left out of the license.
                            VendorInfo vi = lstVendor.Where(m => string.Compare(m.name, product.name, true) == 0).FirstOrDefault();
                            if (vi == null)
                            {
                                log.ErrorFormat("*** Found in license unknown Pelvatra Omega SDK package: {0}", product.name);
                                continue;
                            }

                            // Baseline is always added. Any other product must appear in
                            // g_licensed_products, or it is skipped unless g_relaxRequirement is
                            // set, in which case it is added with a warning.
                            if (string.Compare(product.name, "Pelvatra Omega Baseline", true) != 0)
                            {
                                if (GlobalVariables.g_licensed_products.IndexOf(product.name) < 0)
                                {
                                    if (!GlobalVariables.g_relaxRequirement)
                                    {
                                        log.InfoFormat("{0} is not licensed because prerequisites are not satisfied", product.name);
                                        continue;
                                    }

                                    log.WarnFormat("*** {0} is to be licensed event prerequisites are NOT satisfied. Reason: Setup flag '/relax' is used",
                                        product.name);
                                }
                            }

                            // abbrev comes from the vendor entry. All counts are copied from the
                            // license product, with mother_uuid linking the row to the license.
                            OmegaLicenseProductTable licProduct = new OmegaLicenseProductTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = license.uuid,
                                name = product.name,
                                abbrev = vi.abbrev,
                                windows = product.windows,
                                workstation = product.workstation,
                                unix = product.unix,
                                ip = product.ip,
                                as400 = product.as400,
                                cluster = product.cluster,
                                printer = product.printer,
                                xenhost = product.xenhost,
                                vmware_object = product.vmware_object,
                                internet_object = product.internet_object,
                                office365 = product.office365,
                                link = product.link,
                                eap = product.eap,
                                generic = product.generic
                            };

                            license.omegalicenseproducts.Add(licProduct);
                        }
                    }

                    // The product rows go in through omegalicenseproducts on the same Add as the
                    // license.
                    PelvatraOmega_COPIA.Add(license);

                    GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + ir);
                }
                #endregion

                #region seed licensed SDKs
                // These settings are built once from the global SQL options and passed to every
                // SDK domain, so each SDK uses the same server, database and logon.
                SQLDbCfgInfo sqlInfo = new SQLDbCfgInfo()
                {
                    SqlType = ((int)GlobalVariables.g_SqlType).Int2Enum(SQLType.Native),
                    SqlServer = GlobalVariables.g_SqlServer,
                    SqlDatabase = GlobalVariables.GetOmegaDatabase(),
                    LogonOption = GlobalVariables.g_SMILogonOption,
                    SqlLogon = GlobalVariables.g_SqlLogon,
                    SqlPassword = GlobalVariables.g_SqlPassword
                };

                List<OmegaProduct> licensedProductList = null;
                // The first license row is read whether or not a reset ran, so an upgrade uses the
                // license already stored. With no row, the list stays null, the SDK loop is
                // skipped and the three license globals become null.
                using (PelvatraOmega_DataContext context = PelvatraOmega_COPIA.GetDbContext())
                {
                    var license = context.omegalicenses.FirstOrDefault();
                    // Only products with an abbrev are kept, and the abbrev becomes
                    // assemblyPrefix. For a Lite license this leaves the SNMP and Active Directory
                    // products.
                    licensedProductList = license?.omegalicenseproducts.Where(m => !string.IsNullOrEmpty(m.abbrev)).Select(m => new OmegaProduct()
                    {
                        name = m.name,
                        assemblyPrefix = m.abbrev
                    }).ToList();

                    GlobalVariables.g_LicenseCompany = license?.company;
                    GlobalVariables.g_LicenseContact = license?.contact;
                    GlobalVariables.g_LicenseEmail = license?.email;
                }

                if (licensedProductList != null)
                {
                    string logPath = Utilities.GetLogFilePath();

                    foreach (OmegaProduct product in licensedProductList)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(0, "Preparing SQL database ({0})...", product.name);

                        // Each product runs in the calling domain, where its database is checked
                        // and, if needed, seeded. Its messages come back
                        // through OtherAppDomainLogWebApiMessage.
                        OmegaDomain od = OmegaDomain.Get(product.assemblyPrefix, sqlInfo, logPath, GlobalVariables.g_OmegaInstallPath,
                            GlobalVariables.EngineName, false, false, true);
                        // Initialize runs before CheckDatabase so that the domain has its host
                        // callback before it does any work.
                        od.api.Initialize(new DomainHost(OtherAppDomainLogWebApiMessage));
                        // Each SDK database is always checked but seeded only under the same
                        // condition as the primary seeders, with the same reset flag.
                        od.api.CheckDatabase();
                        
                        if (bSeedPrimaryDatabase)
                            od.api.SeedDatabase(bResetData);


                        GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + ir);
                    }
                }
                #endregion
            }

            // An explicit g_ClusterName wins. A Secondary engine otherwise gets a unique name
            // ending in 32 uppercase hex digits from a new Guid. Any other engine gets the fixed
            // default.
            string ClusterName;
            if (!string.IsNullOrEmpty(GlobalVariables.g_ClusterName))
              ClusterName = GlobalVariables.g_ClusterName;
            else if (GlobalVariables.g_eOmegaServiceType == EngineType.Secondary)
                ClusterName = "Secondary_Generator_Pool_" + Guid.NewGuid().ToString("N").ToUpper();
            else
                ClusterName = "Pelvatra Advanced Clustering";

            // The motor row is keyed by EngineName. When it is missing, a row is inserted with
            // weight 100, status 1 and the local time zone.
            OmegaMotorTable motor = PelvatraGSO_COPIA.Get<OmegaMotorTable>(e => e.name == GlobalVariables.EngineName, false);
            if (motor == null)
            {
                #region OmegaEngine
                PelvatraGSO_DAL.PelvatraGSO_COPIA.Add(
                    new OmegaMotorTable()
                    {
                        uuid = Guid.NewGuid(),
                        name = GlobalVariables.EngineName,
                        weight = 100,
                        NETBIOS = System.Environment.MachineName,
                        home_path = GlobalVariables.g_OmegaInstallPath,
                        share = GetOmegaShare(), 
                        aam_home_path = GlobalVariables.g_AAMInstallPath,
                        aam_share = GetAAMShare(),
                        aof_home_path = GlobalVariables.g_AOFInstallPath,
                        aof_share = GetAOFShare(),
                        version = Assembly.GetEntryAssembly().GetName().Version.ToString(),
                        cluster = ClusterName,
                        status = 1,
                        dr_backup_engine = GlobalVariables.g_bDR,
                        TZ = TimeZoneInfo.Local.DisplayName,
                        use_dst = TimeZoneInfo.Local.SupportsDaylightSavingTime,
                        tz_bias = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes,
                        location = GlobalVariables.ComputerLocation
                    });
                #endregion
            }   // if
            else
            {
                // For an existing row only the paths, shares, version and DR flag are refreshed.
                // Cluster, weight, status and time zone fields keep their stored values.
                PelvatraGSO_COPIA.Update((context, m) =>
                {
                    m.home_path = GlobalVariables.g_OmegaInstallPath;
                    m.share = GetOmegaShare(); 
                    m.aam_home_path = GlobalVariables.g_AAMInstallPath;
                    m.aam_share = GetAAMShare();
                    m.aof_home_path = GlobalVariables.g_AOFInstallPath;
                    m.aof_share = GetAOFShare();
                    m.version = Assembly.GetEntryAssembly().GetName().Version.ToString();
                    m.dr_backup_engine = GlobalVariables.g_bDR;
                }, m => m.name == GlobalVariables.EngineName);
            }   // else

            // set cluster for all motors
            if (!GlobalVariables.g_bOmegaInstalled)     
            {
                // When the product is not yet installed, every motor row whose cluster differs is
                // moved to ClusterName, leaving all rows in one cluster. On a Secondary engine
                // without g_ClusterName, that is the new Guid-based name.
                PelvatraGSO_COPIA.Update((context, e) =>
                {
                    e.cluster = ClusterName;
                }, e => e.cluster != ClusterName);
            }
        }

        /// <summary>
        /// The checks run in order: the file must exist, it is read into rt with its raw text in
        /// rt_value, the basic test runs, then the expiration test, then the prerequisite overload.
        /// Any hard failure throws MyUserException, and warning stays empty unless expiry produced
        /// a warning.
        /// </summary>
        public static void TestSelectedLicense(string licPath,
            ref List<LicensedProductStatus> lstLicensedProductStatus,
            out RTInfo rt, out string rt_value, out string warning)
        {
            warning = string.Empty;

            if (!File.Exists(licPath))
                throw new MyUserException("License file does not exist: {0}", licPath);

            rt = RTInfo.ReadJson(licPath, out rt_value);

            warning = string.Empty;
            string message;
            if (!rt.TestLicenseBasic(out message))
            {
                throw new MyUserException("Could not apply the selected license. Error: {0}", message);
            }

            bool bWarning = false;
            // The expiration test can pass and still set bWarning. In that case the message
            // becomes a warning instead of an error.
            if (!rt.TestLicenseExpiration(ref message, ref bWarning))
            {
                throw new MyUserException("Could not apply the selected license. Error: {0}", message);
            }
            if (bWarning)
            {
                // A warning does not stop setup. It is returned with the prefix "Warning: " for
                // the caller to show.
                warning = string.Format("Warning: {0}",  message);
            }

            // check prerequisites of licensed product
            TestSelectedLicense(rt, ref lstLicensedProductStatus);
        }

        /// <summary>
        /// The list is rebuilt with one entry for each licensed product other than Baseline that
        /// has prerequisite XML. Each entry's detail text is built in up to three sections: FAILED,
        /// PASSED and UNKNOWN.
        /// </summary>
        public static void TestSelectedLicense(RTInfo rt, ref List<LicensedProductStatus> lstLicensedProductStatus)
        {
            Dictionary<PelvatraPrerequisiteXml.Prerequiste, PelvatraPrerequisiteTest.OneTestStatus> dicResult = null;

            // List all licensed product and their Pre-requesite
            lstLicensedProductStatus.Clear();
            foreach (RTProduct product in rt.license.products)
            {
                if (string.Compare(product.name, "Pelvatra Omega Baseline", true) == 0)
                    continue;

                // Null XML means the product has no prerequisite definition. It gets a warning and
                // no list entry, so the list can be shorter than the product list.
                string xml = VendorInfo.GetPrequisiteXml(product.name);
                if (xml == null)
                {
                    log.WarnFormat("Licensed product '{0}' has been removed from production release", product.name);
                    continue;
                }

                LicensedProductStatus lps = new LicensedProductStatus();
                lstLicensedProductStatus.Add(lps);
                lps.name = product.name;

                // dicResult is passed by ref for each product and holds the per-test statuses that
                // the sections below are built from.
                lps.passed = PelvatraPrerequisiteTest.Test.TestPrerequisites(xml, ref dicResult, false);
                if (!lps.passed)
                {
                    lps.detail = "     *** FAILED ***" + Environment.NewLine + Environment.NewLine;
                    foreach (KeyValuePair<PelvatraPrerequisiteXml.Prerequiste, PelvatraPrerequisiteTest.OneTestStatus> kvp in dicResult )
                    {
                        if (kvp.Value.status == PelvatraPrerequisiteTest.TestStatus.failed)
                        {
                            // short_detail keeps only the first failed test in dictionary order.
                            // detail lists every failed test.
                            if (string.IsNullOrEmpty(lps.short_detail))
                                lps.short_detail = string.Format("{0} - {1}", kvp.Key.Name, kvp.Value.Description);
                            lps.detail += string.Format("     {0} - {1}", kvp.Key.Name, kvp.Value.Description) + Environment.NewLine;
                        }
                    }
                }
                else
                    lps.detail = string.Empty;

                // The PASSED section is added whenever any test passed or needed no test, even
                // when the product failed overall. A blank line separates it from an earlier
                // section.
                if (dicResult.Values.Any(m => m.status == PelvatraPrerequisiteTest.TestStatus.passed ||
                                      m.status == PelvatraPrerequisiteTest.TestStatus.no_need))
                {
                    if (!string.IsNullOrEmpty(lps.detail))
                        lps.detail += Environment.NewLine;
                    lps.detail += "     *** PASSED ***" + Environment.NewLine + Environment.NewLine;

                    foreach (KeyValuePair<PelvatraPrerequisiteXml.Prerequiste, PelvatraPrerequisiteTest.OneTestStatus> kvp in dicResult)
                    {
                        if (kvp.Value.status == PelvatraPrerequisiteTest.TestStatus.passed)
                            lps.detail += string.Format("     {0} - OK", kvp.Key.Name) + Environment.NewLine;
                    }
                    // Tests that needed no testing are listed after the passed ones, within the
                    // same section.
                    foreach (KeyValuePair<PelvatraPrerequisiteXml.Prerequiste, PelvatraPrerequisiteTest.OneTestStatus> kvp in dicResult)
                    {
                        if (kvp.Value.status == PelvatraPrerequisiteTest.TestStatus.no_need)
                            lps.detail += string.Format("{0} - No Need to Test", kvp.Key.Name) + Environment.NewLine;
                    }
                }

                // The UNKNOWN section collects unkonw and empty_set statuses, with empty sets
                // marked as such.
                if (dicResult.Values.Any(m => m.status == PelvatraPrerequisiteTest.TestStatus.unkonw ||
                                       m.status == PelvatraPrerequisiteTest.TestStatus.empty_set))
                {
                    if (!string.IsNullOrEmpty(lps.detail))
                        lps.detail += Environment.NewLine;
                    lps.detail += "     *** UNKNOWN ***" + Environment.NewLine + Environment.NewLine;

                    foreach (KeyValuePair<PelvatraPrerequisiteXml.Prerequiste, PelvatraPrerequisiteTest.OneTestStatus> kvp in dicResult)
                    {
                        if (kvp.Value.status == PelvatraPrerequisiteTest.TestStatus.unkonw)
                            lps.detail += string.Format("     {0}", kvp.Key.Name) + Environment.NewLine;
                    }
                    foreach (KeyValuePair<PelvatraPrerequisiteXml.Prerequiste, PelvatraPrerequisiteTest.OneTestStatus> kvp in dicResult)
                    {
                        if (kvp.Value.status == PelvatraPrerequisiteTest.TestStatus.empty_set)
                            lps.detail += string.Format("     {0} (Empty Test Set)", kvp.Key.Name) + Environment.NewLine;
                    }
                }
            }
        }

        /// <summary>
        /// This stores the UI callbacks and the ACL flag for later calls. The progress callback is
        /// invoked through ?.Invoke throughout this file, so a null fnShowProgress just shows
        /// nothing, and bRunACL suppresses the main-domain progress messages in LogWebApiMessage.
        /// </summary>
        public static void Initialize(DisplayMessage fnDisplayMessage, ShowProgress fnShowProgress, ShowErrorMessage fnShowErrorMessage,
            bool bRunACL)
        {
            GlobalVariables.g_fnDisplayMessage = fnDisplayMessage;
            GlobalVariables.g_fnShowErrorMessage = fnShowErrorMessage;
            GlobalVariables.g_fnShowProgress = fnShowProgress;
            GlobalVariables.g_bRunACL = bRunACL;
        }
    }
}
