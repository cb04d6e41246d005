/*
 * Keeps the database's entity table in step with a CSV file of machines. The file's header is
 * checked first. Each new name gets an entity of the kind named in its type column. Then every
 * stored entity whose name the file does not list is deleted. The list of names read from the file
 * decides two things: whether a row is imported, and which stored entities survive the final
 * deletion pass. Inserts open a data context per row and save at once, so rows commit one at a
 * time, while the deletion runs once after all rows are read. Errors reading optional cells are
 * swallowed cell by cell; any other exception ends the run with one logged error. The class also
 * declares Win32 imports for querying disk free space and a server's time of day.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using log4net;
using CsvHelper;
using PelvatraCommon;
using PelvatraAtlas_DATA.Models;
using PelvatraAtlas_DATA;

using System.Runtime.InteropServices;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// Declares the Win32 call that reports, for the volume holding the given directory, the
        /// free bytes available to the caller, the total bytes and the total free bytes. It returns
        /// false on failure, and because SetLastError is set, the error code can then be read with
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes);

        /// <summary>
        /// Declares the network API call that fetches time-of-day information from the named
        /// server, where a null name means the local machine. It returns 0 on success and places a
        /// system-allocated block in BufferPtr.
        /// </summary>
        [DllImport("netapi32.dll", SetLastError = true)]
        static extern int NetRemoteTOD([MarshalAs(UnmanagedType.LPWStr)] string UncServerName, ref IntPtr BufferPtr);

        /// <summary>
        /// Releases a block allocated by the network API, such as the one NetRemoteTOD places in
        /// BufferPtr; each block it returns needs exactly one call here.
        /// </summary>
        [DllImport("netapi32.dll")]
        static extern void NetApiBufferFree(IntPtr bufptr);

        /// <summary>
        /// Takes no arguments and returns nothing; its only results are database inserts and
        /// deletions and log lines. The whole body sits in one try, so a missing file, a bad header
        /// or a database error is logged instead of reaching the caller.
        /// </summary>
        private static void ImportCsv()
        {
            
            try
            {
                
                // The exception thrown here lands in the handler at the end of the method. A
                // missing file therefore gives one error line and no database change at all, not
                // even the deletion pass.
                if (!File.Exists(GlobalVariables.g_csv))
                {
                    throw new MyUserException("File does not exist: {0}", GlobalVariables.g_csv);
                }

                // Get the list of machines already exists in CSV file
                List<string> machines = new List<string>();
                // Set when any row's name cell throws on reading and never cleared afterwards. One
                // bad row therefore stops all deletions for the file, while inserts for the other
                // rows still go ahead.
                bool nameReadFailed = false;

                // The reader and parser are disposed together when this block ends, and the block
                // also encloses the deletion pass, so the file stays open until deletions are
                // saved.
                using (StreamReader sr = new StreamReader(GlobalVariables.g_csv))
                using (CsvReader csv = new CsvReader(sr))
                {
                    // Read the first line, which must be the Header Row
                    // It will be used to define a shared Header Index to make code easier to read 
                    csv.Read();
                    csv.ReadHeader();
                    // headers keeps each column's spelling from the file. Every lookup below finds
                    // the first header that matches case-insensitively and passes that exact
                    // spelling to GetField. Example: with the header "Host,NAME,Type,SubType", the
                    // name lookup yields "NAME", and that cell is read for each row.
                    String[] headers = csv.Context.HeaderRecord;

                    // It must contain Name, Type and SubType AT a minimum
                    if (!(headers.Any(m => string.Compare(m, "name", true) == 0) &&
                          headers.Any(m => string.Compare(m, "type", true) == 0) &&
                          headers.Any(m => string.Compare(m, "subtype", true) == 0)))
                    {
                        // Reached when any of the three required columns is absent, for example a
                        // header of just "name,type". No data row is read and nothing is inserted
                        // or deleted; every other column is optional, and a missing one only
                        // leaves its value null.
                        throw new MyUserException("File content is invalid");
                    }

                    // Read the rest of the lines.
                    while (csv.Read())
                    {
                        // reset values for any new machines, these are all eventually going to be assigned to EntityTable object
                        String name = null;
                        String type = null;
                        String sub_type = null;
                        String cluster = null;
                        String os = null;
                        String ver = null;
                        String domain = null;
                        String alias = null;
                        String ip_address = null;
                        String vendor = null;
                        String make = null;
                        String model = null;
                        // A value still null when an entity is built is copied onto it as null,
                        // because the initialisers below use these variables directly with no
                        // fallback to an empty string.
                        String description = null;

                        try
                        {
                            // A failed read leaves name null, the row is then skipped entirely
                            // and the delete step is not applied. The header check above
                            // guarantees the column exists, so the else branch only guards that
                            // assumption.
                            var s_name = headers.Where(m => string.Compare(m, "name", true) == 0).FirstOrDefault();
                            if (s_name != null)
                            {
                                // An empty name cell gives an empty string, which fails the
                                // IsNullOrEmpty test below, so the row is skipped and its name is
                                // not recorded.
                                name = csv.GetField(s_name);
                            }
                            else
                            {
                                name = string.Empty;
                            }
                        }
                        catch
                        {
                            // The exception is dropped without logging. The only visible trace is
                            // that no removal line is logged for this run.
                            nameReadFailed = true;
                        }

                        // Make sure the machine does not already exist in the CSV
                        if (!string.IsNullOrEmpty(name) && !machines.Any(m => string.Compare(m, name, true) == 0))
                        {
                            // The name is recorded before the type is even read. So a row with an
                            // empty or unknown type, or one whose entity already exists, still
                            // protects that entity from the deletion pass. The duplicate test is
                            // case-insensitive: after "SRV01", a later row "srv01" is skipped with
                            // no insert and no log line.
                            machines.Add(name);

                            // Read the values from this machine's row in CSV file
                            // Import core fields
                            try
                            {
                                // NOTE: The code does not check if the type and subtype are one of supported ones.
                                // If something unknown in CSV file, it is skipped.
                                var s_type = headers.Where(m => string.Compare(m, "type", true) == 0).FirstOrDefault();
                                // If this read throws or the cell is empty, type stays null or
                                // empty and the block below is skipped. Such a row logs nothing
                                // and only counts as listed in the file.
                                if (s_type != null)
                                {
                                    type = csv.GetField(s_type);
                                }
                            }
                            catch
                            {
                            }
                            // Every remaining read and all database work for the row sit behind
                            // this test, so untyped rows never open a data context.
                            if (!string.IsNullOrEmpty(type))
                            {
                                try
                                {
                                    // The subtype is read for every typed row but used only by the
                                    // windows_cluster, vmware and internet_object kinds.
                                    var s_sub_type = headers.Where(m => string.Compare(m, "subtype", true) == 0).FirstOrDefault();
                                    if (s_sub_type != null)
                                    {
                                        sub_type = csv.GetField(s_sub_type);
                                    }
                                }
                                catch
                                {
                                }
                                // Each optional read follows the same pattern: find the header
                                // case-insensitively, read the cell only if the column exists, and
                                // swallow any read error. A bad cell therefore nulls only its own
                                // variable, and the rest of the row is still imported.
                                try
                                {
                                    var s_cluster = headers.Where(m => string.Compare(m, "cluster", true) == 0).FirstOrDefault();
                                    if (s_cluster != null)
                                    {
                                        cluster = csv.GetField(s_cluster);
                                    }
                                }
                                catch
                                {
                                }
                                try
                                {
                                    var s_os = headers.Where(m => string.Compare(m, "os", true) == 0).FirstOrDefault();
                                    if (s_os != null)
                                    {
                                        os = csv.GetField(s_os);
                                    }
                                }
                                catch
                                {
                                }
                                try
                                {
                                    // The file column is "osver", and its value ends up in each
                                    // entity's version field through ver.
                                    var s_os_ver = headers.Where(m => string.Compare(m, "osver", true) == 0).FirstOrDefault();
                                    if (s_os_ver != null)
                                    {
                                        ver = csv.GetField(s_os_ver);
                                    }
                                }
                                catch
                                {
                                }
                                try
                                {
                                    var s_domain = headers.Where(m => string.Compare(m, "domain", true) == 0).FirstOrDefault();
                                    if (s_domain != null)
                                    {
                                        domain = csv.GetField(s_domain);
                                    }
                                }
                                catch
                                {
                                }
                                try
                                {
                                    var s_alias = headers.Where(m => string.Compare(m, "alias", true) == 0).FirstOrDefault();
                                    if (s_alias != null)
                                    {
                                        alias = csv.GetField(s_alias);
                                    }
                                }
                                catch
                                {
                                }
                                try
                                {
                                    // The "ip_address" column is stored as alternative_ipaddress,
                                    // and only on the five kinds that take it: windows, unix, ip,
                                    // as400 and xenserver.
                                    var s_ip_address = headers.Where(m => string.Compare(m, "ip_address", true) == 0).FirstOrDefault();
                                    if (s_ip_address != null)
                                    {
                                        ip_address = csv.GetField(s_ip_address);
                                    }
                                }
                                catch
                                {
                                }

                                // Import Extended Fields
                                // These fields are variable


                                try
                                {
                                    // Vendor, make and model are read for every typed row, but
                                    // only the ip kind below stores them.
                                    var s_vendor = headers.Where(m => string.Compare(m, "vendor", true) == 0).FirstOrDefault();
                                    if (s_vendor != null)
                                    {
                                        vendor = csv.GetField(s_vendor);
                                    }
                                }
                                catch
                                {
                                }
                                try
                                {
                                    var s_make = headers.Where(m => string.Compare(m, "make", true) == 0).FirstOrDefault();
                                    if (s_make != null)
                                    {
                                        make = csv.GetField(s_make);
                                    }
                                }
                                catch
                                {
                                }
                                try
                                {
                                    var s_model = headers.Where(m => string.Compare(m, "model", true) == 0).FirstOrDefault();
                                    if (s_model != null)
                                    {
                                        model = csv.GetField(s_model);
                                    }
                                }
                                catch
                                {
                                }

                                // Import description on all types
                                try
                                {
                                    // Description is copied onto every kind that is created.
                                    var s_description = headers.Where(m => string.Compare(m, "description", true) == 0).FirstOrDefault();
                                    if (s_description != null)
                                    {
                                        description = csv.GetField(s_description);
                                    }
                                }
                                catch
                                {
                                }

                                // Let's import

                                using (PelvatraAtlas_DataContext  m_DbContext = PelvatraAtlas_DAL.PelvatraAtlas_COPIA.GetDbContext())
                                {
                                    // Each row opens its own context and looks the name up with an
                                    // exact equality test before anything is added.
                                    var o_entity = m_DbContext
                                        .entitys
                                        .Where(m => m.name == name)
                                        .FirstOrDefault();

                                    // Existing entities are never updated. A row for a stored name
                                    // only logs IGNORED, and the other values read from its cells
                                    // are discarded.
                                    if (o_entity != null)
                                    {
                                        log.InfoFormat("IGNORED. {0} already exists", name);
                                    }
                                    else
                                    {
                                        // type cannot be null here because of the earlier
                                        // emptiness test. Lowercasing sends "Windows", "WINDOWS"
                                        // and "windows" to the same case; for example, "XenServer"
                                        // becomes "xenserver".
                                        switch (type.ToLower())
                                        {
                                            case "windows":
                                                // The windows, unix, ip, as400 and xenserver kinds
                                                // get a fresh uuid and all core fields.
                                                // network_group always comes from
                                                // GlobalVariables.g_save_to_group, never from the
                                                // file.
                                                var wt = new WindowServerTable
                                                {
                                                    uuid = Guid.NewGuid(),
                                                    name = name,
                                                    alias = alias,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    alternative_ipaddress = ip_address,
                                                    cluster = cluster,
                                                    domain = domain,
                                                    OS = os,
                                                    version = ver,
                                                    description = description
                                                };

                                                // The record header is initialised before Add and
                                                // SaveChanges, so whatever it sets is written in the
                                                // same insert; every case below keeps this order.
                                                wt.record_header.Initialize();
                                                m_DbContext.entitys.Add(wt);
                                                // Saving per row commits each new entity on its own.
                                                // If a later row throws, rows saved before it stay
                                                // in the database, and the method's handler ends the
                                                // run.
                                                m_DbContext.SaveChanges();

                                                log.InfoFormat("ADDED. Windows Machine: {0}", name);

                                                break;

                                            case "unix":
                                                // Takes the same fields as the windows kind, stored
                                                // as a UnixServerTable entity.
                                                var ut = new UnixServerTable
                                                {
                                                    uuid = Guid.NewGuid(),
                                                    name = name,
                                                    alias = alias,
                                                    alternative_ipaddress = ip_address,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    cluster = cluster,
                                                    domain = domain,
                                                    OS = os,
                                                    version = ver,
                                                    description = description
                                                };

                                                ut.record_header.Initialize();
                                                m_DbContext.entitys.Add(ut);
                                                m_DbContext.SaveChanges();

                                                log.InfoFormat("ADDED. Unix/LINUX Machine: {0}", name);

                                                break;

                                            case "ip":
                                                // The only kind that keeps vendor, make and model;
                                                // apart from those it takes the same core fields as
                                                // windows and unix.
                                                var it = new IpDeviceTable
                                                {
                                                    uuid = Guid.NewGuid(),
                                                    name = name,
                                                    alias = alias,
                                                    alternative_ipaddress = ip_address,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    cluster = cluster,
                                                    domain = domain,
                                                    OS = os,
                                                    version = ver,
                                                    vendor = vendor,
                                                    make = make,
                                                    model = model,
                                                    description = description
                                                };

                                                it.record_header.Initialize();
                                                m_DbContext.entitys.Add(it);
                                                m_DbContext.SaveChanges();

                                                log.InfoFormat("ADDED. IP Address: {0}", name);

                                                break;

                                            case "as400":
                                                // Same fields as windows and unix, stored as an
                                                // AS400ServerTable entity; the log line calls it an
                                                // iSeries server.
                                                var at = new AS400ServerTable
                                                {
                                                    uuid = Guid.NewGuid(),
                                                    name = name,
                                                    alias = alias,
                                                    alternative_ipaddress = ip_address,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    cluster = cluster,
                                                    domain = domain,
                                                    OS = os,
                                                    version = ver,
                                                    description = description
                                                };

                                                at.record_header.Initialize();
                                                m_DbContext.entitys.Add(at);
                                                m_DbContext.SaveChanges();

                                                log.InfoFormat("ADDED. iSeries Server: {0}", name);

                                                break;

                                            case "xenserver":
                                                // Same fields again, stored as a XenServerTable
                                                // entity.
                                                var xt = new XenServerTable
                                                {
                                                    uuid = Guid.NewGuid(),
                                                    name = name,
                                                    alias = alias,
                                                    alternative_ipaddress = ip_address,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    cluster = cluster,
                                                    domain = domain,
                                                    OS = os,
                                                    version = ver,
                                                    description = description
                                                };

                                                xt.record_header.Initialize();
                                                m_DbContext.entitys.Add(xt);
                                                m_DbContext.SaveChanges();

                                                log.InfoFormat("ADDED. Xen Server: {0}", name);

                                                break;

                                            case "windows_cluster":
                                                // From this kind on, entities carry only name,
                                                // alias, network group, cluster and description;
                                                // domain, OS, version and IP address from the file
                                                // are not stored. The one exception is the esx
                                                // subtype of vmware, which also stores domain, OS
                                                // and version.
                                                var wWt = new WindowClusterTable
                                                {
                                                    uuid = Guid.NewGuid(),
                                                    name = name,
                                                    alias = alias,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    cluster = cluster,
                                                    description = description
                                                };

                                                // As with the vmware and internet_object kinds,
                                                // sub_type is compared in lower case. A null or
                                                // unrecognised sub_type falls to the default of
                                                // 4.
                                                switch (sub_type?.ToLower())
                                                {
                                                    // Example: the subtype "Cluster Network" lowercases
                                                    // to "cluster network" and stores 2. The codes 1 to
                                                    // 4 are the only values this switch can give type.
                                                    case "cluster group":
                                                        wWt.type = 1; // 1 for CLUSTER_GROUP
                                                        break;

                                                    case "cluster network":
                                                        wWt.type = 2; // 2 for CLUSTER_NETWORK
                                                        break;

                                                    case "cluster interface":
                                                        wWt.type = 3; // 3 for CLUSTER_INTERFACE
                                                        break;

                                                    case "cluster resource":
                                                        wWt.type = 4; // 4 for CLUSTER_RESOURCE
                                                        break;

                                                    default:
                                                        wWt.type = 4; // 4 for CLUSTER_RESOURCE
                                                        break;
                                                }

                                                wWt.record_header.Initialize();
                                                m_DbContext.entitys.Add(wWt);
                                                m_DbContext.SaveChanges();

                                                // The log text says Cluster Resource Object for
                                                // every subtype, including the group, network and
                                                // interface codes.
                                                log.InfoFormat("ADDED. Cluster Resource Object: {0}", name);

                                                break;

                                            case "printer_queue":
                                                // Stored with the same five fields as the cluster
                                                // kind and no type code.
                                                var pqt = new PrinterQueueTable
                                                {
                                                    name = name,
                                                    alias = alias,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    cluster = cluster,
                                                    description = description
                                                };

                                                pqt.record_header.Initialize();
                                                m_DbContext.entitys.Add(pqt);
                                                m_DbContext.SaveChanges();

                                                log.InfoFormat("ADDED. Printer Queue: {0}", name);

                                                break;

                                            case "vmware":
                                                // type is not set in the initialiser; the switch
                                                // that follows is the only place that assigns it.
                                                var vt = new VMwareObjectTable
                                                {
                                                    name = name,
                                                    alias = alias,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    cluster = cluster,
                                                    description = description
                                                };

                                                // Unlike the cluster switch, this one has no
                                                // default. A null or unmatched subtype leaves
                                                // vt.type as the object was constructed, and the
                                                // entity is still saved and logged as added.
                                                switch (sub_type?.ToLower())
                                                {
                                                    // Only the esx subtype stores domain, OS and version
                                                    // and a LogonOption of 0; datacenter, cluster and
                                                    // resource pool objects leave those unset.
                                                    case "esx":
                                                        // Each subtype stores its enum member cast to int in
                                                        // type.
                                                        vt.type = (int)PelvatraAtlasCommon.VMwareObjectType.et_host;
                                                        vt.domain = domain;
                                                        vt.OS = os;
                                                        vt.version = ver;
                                                        vt.LogonOption = 0;
                                                        break;

                                                    case "vm_datacenter":
                                                        vt.type = (int)PelvatraAtlasCommon.VMwareObjectType.et_datacenter;
                                                        break;

                                                    case "vm_cluster":
                                                        vt.type = (int)PelvatraAtlasCommon.VMwareObjectType.et_cluster;
                                                        break;

                                                    case "vm_rspl":
                                                        vt.type = (int)PelvatraAtlasCommon.VMwareObjectType.et_resourcepool;
                                                        break;
                                                }

                                                vt.record_header.Initialize();
                                                m_DbContext.entitys.Add(vt);
                                                m_DbContext.SaveChanges();
                                                log.InfoFormat("ADDED. VMware Object: {0}", name);

                                                break;

                                            case "internet_object":
                                                var iot = new InternetObjectTable
                                                {
                                                    name = name,
                                                    alias = alias,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    cluster = cluster,
                                                    description = description
                                                };

                                                // "url" shares the default label, so a null, empty
                                                // or unknown subtype all give 0. For example, "FTP"
                                                // lowercases to "ftp" and gives 2, while "sftp"
                                                // gives 0.
                                                switch (sub_type?.ToLower())
                                                {
                                                    case "url":
                                                    default:
                                                        iot.type = 0; // 0 for URL
                                                        break;

                                                    case "mail":
                                                        iot.type = 1; // 1 for MAIL
                                                        break;

                                                    case "ftp":
                                                        iot.type = 2; // 2 for FTP
                                                        break;
                                                }

                                                iot.record_header.Initialize();
                                                m_DbContext.entitys.Add(iot);
                                                m_DbContext.SaveChanges();

                                                log.InfoFormat("ADDED. Internet Object: {0}", name);

                                                break;

                                            case "office365":
                                                // The office365, sqlmi, link, eap and generic kinds
                                                // all share one shape: the five common fields are
                                                // copied, the header is initialised, and the entity
                                                // is saved at once. They differ only in entity class
                                                // and log text.
                                                var ot = new Office365Table
                                                {
                                                    name = name,
                                                    alias = alias,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    cluster = cluster,
                                                    description = description
                                                };

                                                ot.record_header.Initialize();
                                                m_DbContext.entitys.Add(ot);
                                                m_DbContext.SaveChanges();
                                                log.InfoFormat("ADDED. Microsoft 365 Service Unit: {0}", name);
                                                break;

                                            case "sqlmi":
                                                var asqlmi = new AzureSQLMITable
                                                {
                                                    name = name,
                                                    alias = alias,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    cluster = cluster,
                                                    description = description
                                                };

                                                asqlmi.record_header.Initialize();
                                                m_DbContext.entitys.Add(asqlmi);
                                                m_DbContext.SaveChanges();
                                                log.InfoFormat("ADDED. Azure SQL Managed Instance: {0}", name);
                                                break;

                                            case "link":
                                                var lt = new LinkTable
                                                {
                                                    name = name,
                                                    alias = alias,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    cluster = cluster,
                                                    description = description
                                                };

                                                lt.record_header.Initialize();
                                                m_DbContext.entitys.Add(lt);
                                                m_DbContext.SaveChanges();
                                                log.InfoFormat("ADDED. Link: {0}", name);
                                                break;

                                            case "eap":
                                                var eapt = new EAPTable
                                                {
                                                    name = name,
                                                    alias = alias,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    cluster = cluster,
                                                    description = description
                                                };

                                                eapt.record_header.Initialize();
                                                m_DbContext.entitys.Add(eapt);
                                                m_DbContext.SaveChanges();
                                                log.InfoFormat("ADDED. Enterprise Application Object: {0}", name);
                                                break;

                                            case "generic":
                                                var gt = new GenericObjectTable
                                                {
                                                    name = name,
                                                    alias = alias,
                                                    network_group = GlobalVariables.g_save_to_group,
                                                    cluster = cluster,
                                                    description = description
                                                };

                                                gt.record_header.Initialize();
                                                m_DbContext.entitys.Add(gt);
                                                m_DbContext.SaveChanges();
                                                log.InfoFormat("ADDED. Generic Object: {0}", name);

                                                break;

                                            // Nothing is inserted for an unrecognised type. The
                                            // name is already in machines, so the row still counts
                                            // as listed in the file for the deletion pass.
                                            default:
                                                log.InfoFormat("IGNORED. {0} (Unknown Type: {1}", name, type);
                                                break;
                                        }
                                    }
                                }

                            }
                        }
                    }

                    // Runs only after every row has been read. Unless a name could not be read,
                    // any entity whose name is not in machines is deleted, whatever its kind and
                    // whether or not this run added it.
                    // A file with a header but no data rows leaves machines empty, so every entity
                    // is removed.
                    using (PelvatraAtlas_DataContext m_DbContext = PelvatraAtlas_DAL.PelvatraAtlas_COPIA.GetDbContext())

                    {
                        //Find entities that are not in the CSV file.
                        List<EntityTable> entities = m_DbContext.entitys.Where(m => machines.Contains(m.name) == false).ToList();

                        // Example: the database holds A, B and C and the file lists A and C. Then
                        // entities is [B], B is removed, and the log line ends with "B". With
                        // nothing stale, no save runs and no removal line is logged.
                        if (entities.Count > 0 && !nameReadFailed)
                        {

                            // The names are copied before RemoveRange, so the log can list them
                            // after the entities are gone.
                            List<String> entityName = entities.Select(m => m.name).ToList();
                            entityName.Sort();// sorting list elements in alphabetical order

                           // remove those entities
                            m_DbContext.entitys.RemoveRange(entities);
                            // One save removes every stale entity at once, unlike inserts, which
                            // commit one row at a time.
                            m_DbContext.SaveChanges();

                            log.InfoFormat("Following machines are removed from CMDB-X: {0}", String.Join(",", entityName));
                        }


                    }
                }

              
            }
            catch (Exception e )
            {
                // Reached for a missing file, a bad header, or any exception from parsing or
                // database calls outside the per-cell guards. Rows after the failure are not
                // imported, and if the failure came before the deletion pass, nothing is deleted;
                // inserts already saved remain.
                log.ErrorFormat("Failed to import CSV. Exception: {0}", e.ExceptionSimpleToString());
            }
        }
    }
}
