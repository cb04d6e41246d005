/*
 * Seeds the Omega database with bundled sample records: rule tables first, then relators, then six
 * kinds of network scans read from baseline JSON files. The bFresh flag picks between two modes
 * for relators and scans. Fresh mode deletes the existing rows of each kind and inserts the
 * baseline set. The other mode inserts only one named relator when it is missing, and otherwise
 * marks database rows that match a baseline record by uuid or name as bundled. Every baseline
 * record is prepared the same way before use: its header is initialized, its md5 checksum
 * recomputed, its RowVersion cleared and its bundled flag set. One database context is shared by
 * the relator and scan sections, and each section runs in its own try block, so a failure is
 * logged and the next section still runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.IO.Compression;
using Microsoft.Win32;
using System.IO.Pipes;

using log4net;

using System.Management.Automation;

using PelvatraCommon;
using RalriTor;
using PelvatraOmegaCommon;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Resources;

using System.Data.Odbc;

using nsoftware.IPWorksZip;

using System.Media;
using System.Web;
using System.Data;
using System.Data.Entity;
using System.Security.Cryptography;
using PelvatraDbAudit;
using PelvatraGSOHelper;
using PelvatraOmega_DATA.Models;
using System.Collections;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Linq;
using System.Data.Common;
using PelvatraOmega_DAL;
using PelvatraGSO_DAL;
using PelvatraGSO_DATA;
namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// SeedOmegaBaslineDatabase
        /// Inject sample Rules, Relators and Network Scans into the Omega Database
        /// </summary>
        private static void SeedOmegaBaslineDatabase(bool bFresh)
        {
            // The context opened here serves the relator and network-scan sections below. The
            // rule-table calls are not handed it, and it is disposed when the method returns.
            using (var db = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext(null))
            {
                // Nineteen rule kinds are seeded one by one, each with a short key, a display
                // title and the same bFresh flag. These calls sit outside any try block, so an
                // exception from one of them ends the method before relators and scans are seeded.
                SeedOneRuleTable<OmegaRuleSLATable>("sla", "Service Level Agreement", bFresh);
                SeedOneRuleTable<OmegaRuleCommandTable>("command", "System Command", bFresh);
                SeedOneRuleTable<OmegaRuleAS400StatusTable>("as400_status", "iSeries Status", bFresh);
                SeedOneRuleTable<OmegaRuleAS400PerfTable>("as400_perf", "iSeries Performance", bFresh);
                SeedOneRuleTable<OmegaRuleAS400TextTable>("as400_text", "iSeries System Text", bFresh);
                SeedOneRuleTable<OmegaRuleAS400MsgQTable>("as400_msgq", "iSeries Message Queue", bFresh);
                SeedOneRuleTable<OmegaRuleWUSTable>("wus", "WUS", bFresh);
                SeedOneRuleTable<OmegaRulePrinterTable>("printer", "Printer", bFresh);
                SeedOneRuleTable<OmegaRuleRegTable>("registry", "Registry", bFresh);
                SeedOneRuleTable<OmegaRuleFileTable>("file", "System File", bFresh);
                SeedOneRuleTable<OmegaRuleConnectTable>("connect", "System Connectivity", bFresh);
                SeedOneRuleTable<OmegaRuleSSLCertTable>("sslcert", "SSL Certificate", bFresh);
                SeedOneRuleTable<OmegaRulePSTable>("ps", "PowerShell", bFresh);
                SeedOneRuleTable<OmegaRuleWMITable>("wmi", "WMI", bFresh);
                SeedOneRuleTable<OmegaRuleUnixTable>("unix", "LINUX/Unix", bFresh);
                SeedOneRuleTable<OmegaRuleDownTable>("down", "System Down", bFresh);
                SeedOneRuleTable<OmegaRuleServiceTable>("service", "Service", bFresh);
                SeedOneRuleTable<OmegaRuleProcTable>("proc", "Program", bFresh);
                SeedOneRuleTable<OmegaRulePerfTable>("perf", "Performance", bFresh);

                // Non-fresh mode leaves existing relators in place: it only makes sure one
                // required relator exists and marks matching rows as bundled.
                if (!bFresh)
                {
                    try
                    {
                        // The baseline list is read and prepared the same way in both branches. If
                        // the file's content deserializes to null, the ForEach below throws and
                        // the catch logs it, so no relator work is done.
                        var jsonSysEngine = GetJsonStreamReader("Omega", "Baseline.relator.json");
                        var sysRelators = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OmegaRelatorTable>>(jsonSysEngine.ReadToEnd());
                        sysRelators.ForEach(m =>
                        {
                            // Preparation runs on every deserialized record before it is compared
                            // or inserted. The checksum is computed after Initialize, so it is
                            // taken from the record as it stands once the header is reset.
                            m.record_header.Initialize(true, null, false);      //null is Unknown
                            m.record_header.md5_checksum = m.calculateCheckSum();
                            m.RowVersion = null;                                //Need to clear any value cause it may conflict with the database
                            m.bundled = true;                                   //flag as sample record
                        });

                        // The database is checked by exact name, so the baseline copy is inserted
                        // only when no row of that name exists. A row with the same uuid but
                        // another name does not stop the insert.
                        var relator = db.omegarelators.Where((m) => m.name == "ENTERPRISE_APPLICATION_OBJECT_STATUS").FirstOrDefault();
                        if (relator == null)
                        {
                            // If the baseline file has no relator of that name, nothing is
                            // inserted and no message is logged.
                            relator = sysRelators.Where(m => m.name == "ENTERPRISE_APPLICATION_OBJECT_STATUS").FirstOrDefault();
                            if (relator != null)
                            {
                                //add it to set up node for Omega's own system behavior
                                db.omegarelators.Add(relator);
                                // Saving here puts the inserted row in the database before the
                                // flagging loop queries it. That loop then finds it already
                                // bundled and leaves it alone.
                                db.SaveChanges();
                                MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, $"Successfully inserted sample Relators ({"ENTERPRISE_APPLICATION_OBJECT_STATUS"})");
                            }
                        }

                        // Baseline relators with no matching row are not inserted in this mode;
                        // only rows that already exist can be flagged.
                        foreach (var entry in sysRelators)
                        {
                            // Matches on uuid or name and takes the first row found, even if the
                            // two conditions hit different rows. Example: with baseline entries A
                            // and B, and the database holding A unbundled and no B, one save sets
                            // A bundled and B is skipped.
                            var dbEntry = db.omegarelators.Where((m) => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (dbEntry != null)
                            {
                                // Rows already flagged are skipped, so repeated runs make no
                                // further saves or log lines. Each flagged row is saved on its
                                // own.
                                if (!dbEntry.bundled)
                                {
                                    dbEntry.bundled = true;
                                    db.SaveChanges();
                                    log.InfoFormat("Flagged sample Relator: {0}", entry.name);
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any failure in reading, preparing or saving relators is logged and
                        // swallowed, so the network-scan sections still run. Changes already saved
                        // stay saved.
                        log.Error(ex.ToString());
                    }
                }
                else
                {
                    // Fresh mode replaces the whole relator table with the baseline set.
                    try
                    {
                        var jsonSysEngine = GetJsonStreamReader("Omega", "Baseline.relator.json");
                        var sysRelators = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OmegaRelatorTable>>(jsonSysEngine.ReadToEnd());
                        sysRelators.ForEach(m =>
                        {
                            m.record_header.Initialize(true, null, false);      //null is Unknown
                            m.record_header.md5_checksum = m.calculateCheckSum();
                            m.RowVersion = null;                                //Need to clear any value cause it may conflict with the database
                            m.bundled = true;                                   //flag as sample record
                        });

                        // Every relator row is loaded and removed, not only bundled ones, so
                        // relators created outside the baseline are removed too. The sort only
                        // orders the loaded list.
                        var enginesFound = db.omegarelators.OrderBy(a => a.name).ToList();
                        db.omegarelators.RemoveRange(enginesFound);
                        // The delete is committed by its own SaveChanges before the insert. If the
                        // following save throws, the table is left without the removed rows.
                        db.SaveChanges();

                        //now add in Relators from the Baseline File
                        db.omegarelators.AddRange(sysRelators);
                        // Example: with 5 relators in the database and 3 in the baseline file, the
                        // first save removes 5 rows, this save adds 3, and the logged record count
                        // is 3.
                        db.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, $"Successfully inserted sample Relators (record count: {sysRelators.Count()})");
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ToString());
                    }
                }

                //seed Network Scan
                //#1
                try
                {
                    // Each of the six network-scan sections follows the same pattern for its own
                    // subtype and baseline file: read and prepare the list, then either replace
                    // rows of that subtype or flag matches. This first one handles the Active
                    // Directory scans.
                    var jsonNetworkScanAD = GetJsonStreamReader("Omega", "Baseline.networkscan_ad.json");
                    var omeganetworkscansAD = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OmegaNetworkScanADTable>>(jsonNetworkScanAD.ReadToEnd());
                    omeganetworkscansAD.ForEach(m =>
                    {
                        m.record_header.Initialize(true, null, false);      //null is Unknown
                        m.record_header.md5_checksum = m.calculateCheckSum();
                        m.RowVersion = null;                                //Need to clear any value cause it may conflict with the database
                        m.bundled = true;                                   //flag as sample record
                    });

                    // Unlike the relator code, bFresh is tested inside the try, so the file is
                    // read and prepared in either mode.
                    if (bFresh)
                    {
                        // OfType limits the delete to Active Directory scans, so the other scan
                        // kinds in the shared omeganetworkscans set are left for their own
                        // sections.
                        var networkscansFound = db.omeganetworkscans.OfType<OmegaNetworkScanADTable>().OrderBy(a => a.name).ToList();
                        db.omeganetworkscans.RemoveRange(networkscansFound);
                        db.SaveChanges();

                        //now add those from the Baseline File
                        db.omeganetworkscans.AddRange(omeganetworkscansAD);
                        db.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, $"Successfully inserted sample Active Directory Network Scan (record count: {omeganetworkscansAD.Count()})");
                    }
                    else
                    {
                        // Non-fresh mode inserts no scans; it only flags existing rows that match
                        // a baseline entry.
                        foreach (var entry in omeganetworkscansAD)
                        {
                            // This lookup is not limited to the Active Directory subtype. A scan
                            // of another kind that shares the uuid or name is flagged instead if
                            // it is the first row returned.
                            var dbEntry = db.omeganetworkscans.Where((m) => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (dbEntry != null)
                            {
                                if (!dbEntry.bundled)
                                {
                                    dbEntry.bundled = true;
                                    db.SaveChanges();
                                    log.InfoFormat("Flagged sample Network Scan: {0}", entry.name);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors here are logged, and the printer section still runs.
                    log.Error(ex.ToString());
                }
                //#2
                try
                {
                    // Printer scans go through the same steps as the Active Directory section,
                    // using the printer baseline file and subtype.
                    var jsonNetworkScanPrinter = GetJsonStreamReader("Omega", "Baseline.networkscan_printer.json");
                    var networkscansPrinter = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OmegaNetworkScanPrinterTable>>(jsonNetworkScanPrinter.ReadToEnd());
                    networkscansPrinter.ForEach(m =>
                    {
                        m.record_header.Initialize(true, null, false);      //null is Unknown
                        m.record_header.md5_checksum = m.calculateCheckSum();
                        m.RowVersion = null;                                //Need to clear any value cause it may conflict with the database
                        m.bundled = true;
                    });

                    if (bFresh)
                    {
                        // Only printer-type rows are removed before the printer baseline list is
                        // inserted.
                        var networkscansFound = db.omeganetworkscans.OfType<OmegaNetworkScanPrinterTable>().OrderBy(a => a.name).ToList();
                        db.omeganetworkscans.RemoveRange(networkscansFound);
                        db.SaveChanges();

                        //now add those from the Baseline File
                        db.omeganetworkscans.AddRange(networkscansPrinter);
                        db.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, $"Successfully inserted sample Printer Network Scan (record count: {networkscansPrinter.Count()})");
                    }
                    else
                    {
                        foreach (var entry in networkscansPrinter)
                        {
                            // Like the other sections, this lookup spans all scan subtypes and
                            // matches on uuid or name.
                            var dbEntry = db.omeganetworkscans.Where((m) => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (dbEntry != null)
                            {
                                if (!dbEntry.bundled)
                                {
                                    dbEntry.bundled = true;
                                    db.SaveChanges();
                                    log.InfoFormat("Flagged sample Network Scan: {0}", entry.name);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                }
                //#3
                try
                {
                    // Cluster scans follow the same replace-or-flag steps, using the cluster
                    // baseline file.
                    var jsonNetworkScanCluster = GetJsonStreamReader("Omega", "Baseline.networkscan_cluster.json");
                    var networkscansCluster = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OmegaNetworkScanClusterTable>>(jsonNetworkScanCluster.ReadToEnd());
                    networkscansCluster.ForEach(m =>
                    {
                        m.record_header.Initialize(true, null, false);      //null is Unknown
                        m.record_header.md5_checksum = m.calculateCheckSum();
                        m.RowVersion = null;                                //Need to clear any value cause it may conflict with the database
                        m.bundled = true;
                    });

                    if (bFresh)
                    {
                        // OfType limits removal to cluster-type rows.
                        var networkscansFound = db.omeganetworkscans.OfType<OmegaNetworkScanClusterTable>().OrderBy(a => a.name).ToList();
                        db.omeganetworkscans.RemoveRange(networkscansFound);
                        db.SaveChanges();

                        //now add those from the Baseline File
                        db.omeganetworkscans.AddRange(networkscansCluster);
                        db.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, $"Successfully inserted sample Cluster Network Scan (record count: {networkscansCluster.Count()})");
                    }
                    else
                    {
                        foreach (var entry in networkscansCluster)
                        {
                            // Each matching row that is not yet bundled is flagged and saved
                            // individually; rows already bundled cause no save.
                            var dbEntry = db.omeganetworkscans.Where((m) => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (dbEntry != null)
                            {
                                if (!dbEntry.bundled)
                                {
                                    dbEntry.bundled = true;
                                    db.SaveChanges();
                                    log.InfoFormat("Flagged sample Network Scan: {0}", entry.name);
                                }
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                }

                //#4
                try
                {
                    // IP scans use the same steps with the IP baseline file and subtype.
                    var jsonNetworkScanIP = GetJsonStreamReader("Omega", "Baseline.networkscan_ip.json");
                    var networkscansIP = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OmegaNetworkScanIPTable>>(jsonNetworkScanIP.ReadToEnd());
                    networkscansIP.ForEach(m =>
                    {
                        m.record_header.Initialize(true, null, false);      //null is Unknown
                        m.record_header.md5_checksum = m.calculateCheckSum();
                        m.RowVersion = null;                                //Need to clear any value cause it may conflict with the database
                        m.bundled = true;
                    });

                    if (bFresh)
                    {
                        // Only IP-type rows are deleted. Example: with 4 IP scans and 2 SNMP scans
                        // stored and 3 in the IP baseline, this removes the 4, adds 3, logs a
                        // count of 3 and leaves the 2 SNMP scans.
                        var networkscansFound = db.omeganetworkscans.OfType<OmegaNetworkScanIPTable>().OrderBy(a => a.name).ToList();
                        db.omeganetworkscans.RemoveRange(networkscansFound);
                        db.SaveChanges();

                        //now add those from the Baseline File
                        db.omeganetworkscans.AddRange(networkscansIP);
                        db.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, $"Successfully inserted sample IP Network Scan (record count: {networkscansIP.Count()})");
                    }
                    else
                    {
                        foreach (var entry in networkscansIP)
                        {
                            var dbEntry = db.omeganetworkscans.Where((m) => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (dbEntry != null)
                            {
                                if (!dbEntry.bundled)
                                {
                                    dbEntry.bundled = true;
                                    db.SaveChanges();
                                    log.InfoFormat("Flagged sample Network Scan: {0}", entry.name);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                }

                //#5
                try
                {
                    // SNMP scans use the same steps with the SNMP baseline file and subtype.
                    var jsonNetworkScanSnmp = GetJsonStreamReader("Omega", "Baseline.networkscan_snmp.json");
                    var networkscansSnmp = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OmegaNetworkScanSnmpTable>>(jsonNetworkScanSnmp.ReadToEnd());
                    networkscansSnmp.ForEach(m =>
                    {
                        m.record_header.Initialize(true, null, false);      //null is Unknown
                        m.record_header.md5_checksum = m.calculateCheckSum();
                        m.RowVersion = null;                                //Need to clear any value cause it may conflict with the database
                        m.bundled = true;
                    });

                    if (bFresh)
                    {
                        // OfType limits removal to SNMP-type rows, so scans already reinserted by
                        // the earlier sections are untouched.
                        var networkscansFound = db.omeganetworkscans.OfType<OmegaNetworkScanSnmpTable>().OrderBy(a => a.name).ToList();
                        db.omeganetworkscans.RemoveRange(networkscansFound);
                        db.SaveChanges();

                        //now add those from the Baseline File
                        db.omeganetworkscans.AddRange(networkscansSnmp);
                        db.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, $"Successfully inserted sample SNMP Network Scan (record count: {networkscansSnmp.Count()})");
                    }
                    else
                    {
                        foreach (var entry in networkscansSnmp)
                        {
                            var dbEntry = db.omeganetworkscans.Where((m) => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (dbEntry != null)
                            {
                                if (!dbEntry.bundled)
                                {
                                    dbEntry.bundled = true;
                                    db.SaveChanges();
                                    log.InfoFormat("Flagged sample Network Scan: {0}", entry.name);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                }

                //#6
                try
                {
                    // Vim scans are the last section and use the same steps with the Vim baseline
                    // file and subtype.
                    var jsonNetworkScanVim = GetJsonStreamReader("Omega", "Baseline.networkscan_vim.json");
                    var networkscansVim = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OmegaNetworkScanVimTable>>(jsonNetworkScanVim.ReadToEnd());
                    networkscansVim.ForEach(m =>
                    {
                        m.record_header.Initialize(true, null, false);      //null is Unknown
                        m.record_header.md5_checksum = m.calculateCheckSum();
                        m.RowVersion = null;                                //Need to clear any value cause it may conflict with the database
                        m.bundled = true;
                    });

                    if (bFresh)
                    {
                        // Removal covers only Vim-type rows.
                        var networkscansFound = db.omeganetworkscans.OfType<OmegaNetworkScanVimTable>().OrderBy(a => a.name).ToList();
                        db.omeganetworkscans.RemoveRange(networkscansFound);
                        db.SaveChanges();

                        //now add those from the Baseline File
                        db.omeganetworkscans.AddRange(networkscansVim);
                        db.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, $"Successfully inserted sample Vim Network Scan (record count: {networkscansVim.Count()})");
                    }
                    else
                    {
                        foreach (var entry in networkscansVim)
                        {
                            var dbEntry = db.omeganetworkscans.Where((m) => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (dbEntry != null)
                            {
                                if (!dbEntry.bundled)
                                {
                                    dbEntry.bundled = true;
                                    db.SaveChanges();
                                    log.InfoFormat("Flagged sample Network Scan: {0}", entry.name);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors in this final section are logged, and the method returns normally,
                    // disposing the context.
                    log.Error(ex.ToString());
                }
            }
        }
    }
}
