/*
 * Tests the rule-saving web API, the rule import, rule checksums, credential and tag lookups, the
 * connectivity test and work orders, each on its own SQLite files in a temporary folder. xUnit
 * builds a new ApiTests for every test, so the constructor makes a fresh folder and Dispose
 * removes it. The database helpers, such as NewAtlas, point a COPIA class at a file in that folder
 * and must run before any context is opened. Rows come from New, and assertions often join several
 * fields into one string so that one comparison checks them all.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using AAMWO;
using AldeZo;
using Argent.AamCommon;
using Argent.AamCommon.Commands;
using ArgentSentinel;
using DalvoTia;
using FenvaNix;
using PelreVel;
using PelvatraAtlas_DAL;
using PelvatraAtlas_DATA.Models;
using PelvatraAtlasWebApiData;
using PelvatraCommon;
using PelvatraOmega_DAL;
using PelvatraOmega_DATA.Models;
using PelvatraOmegaCommon.Omega;
using PelvatraOmegaWebApiData;
using PelvatraOmegaWebDefender_DAL;
using PelvatraOmegaWebDefender_DATA.Models;
using PelvatraOmegaforVMware_DATA.Models;
using Xunit;

namespace Pelvatra.Tests
{
    public class ApiTests : IDisposable
    {
        /// <summary>
        /// The folder is unique per instance through its GUID, written in "N" form as 32 hex digits
        /// without dashes, so no two tests share database files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ApiTests" + Guid.NewGuid().ToString("N"));

        public ApiTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Pooled SQLite connections can keep the database files open. Clearing the pools first
            // lets the recursive delete remove them.
            SQLiteConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }

        // DalvoTia: the web API's save of each rule kind.
        [Fact]
        public void SaveRuleDefinition_InsertsUpdatesAndRefuses()
        {
            // Both setup calls are asserted true, so a failed setup stops the test here rather
            // than in a later save.
            Assert.True(PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.Sqlite, PelvatraOmega_COPIA.GetSqliteJson(Path.Combine(folder, "PelvatraOmega.db")), null));
            Assert.True(PelvatraOmega_COPIA.CheckDatabase());
            Api api = new Api();
            OmegaDbAuditUser user = new OmegaDbAuditUser { user = "web/admin", workstation = "ws1" };
            OmegaRegCondition reg = new OmegaRegCondition { path = @"SOFTWARE\Pelvatra", type = 1 };
            // The down rule is kept in a variable, starting with two scripts, so that its scripts
            // can be replaced and saved again after the loop.
            OmegaBaselineRuleDown down = new OmegaBaselineRuleDown { name = "Down", tcp_port = 25, tcp_scripts = new List<OmegaDownScript> { new OmegaDownScript { send = "HELO" }, new OmegaDownScript { send = "QUIT" } } };
            // There are fifteen rules, one of each kind. That count is what the assertion of 15
            // changed descriptions below relies on.
            OmegaBaselineRule[] rules =
            {
                new OmegaBaselineRuleSLA { name = "SLA", timeout = 30 }, new OmegaBaselineRuleReg { name = "Reg", reg_1 = reg, reg_2 = reg },
                new OmegaBaselineRulePrinter { name = "Printer" }, new OmegaBaselineRuleAS400Status { name = "AS400Status" },
                new OmegaBaselineRuleAS400Perf { name = "AS400Perf" }, new OmegaBaselineRuleSSLCert { name = "SSLCert", port = 443 }, down,
                new OmegaBaselineRuleService { name = "Service", omegaruleoneservices = new List<OmegaOneService> { new OmegaOneService { service_name = "W3SVC" } } },
                new OmegaBaselineRuleProc { name = "Proc", omegaruleoneprocs = new List<OmegaOneProc> { new OmegaOneProc { name = "w3wp.exe" } } },
                new OmegaBaselineRuleAS400Text { name = "AS400Text" }, new OmegaBaselineRuleAS400MsgQ { name = "AS400MsgQ" },
                new OmegaBaselineRuleWUS { name = "WUS", KB = "KB5003635" }, new OmegaBaselineRuleConnect { name = "Connect" },
                new OmegaBaselineRuleFile { name = "File", object_name = "*.log" }, new OmegaBaselineRuleCommand { name = "Command", command = "dir" }
            };

            // For each rule, an insert (true) returns a uuid. An update (false) after the
            // description changes must return the same uuid. A second insert under the same name
            // must throw MyUserException with the duplicate-name message.
            foreach (OmegaBaselineRule rule in rules)
            {
                Guid uuid = api.SaveRuleDefinition(rule, true, user);
                rule.description = "changed";
                Assert.Equal(uuid, api.SaveRuleDefinition(rule, false, user));
                Assert.Equal("Duplicated rule name '" + rule.name + "'", Assert.Throws<MyUserException>(() => api.SaveRuleDefinition(rule, true, user)).Message);
            }
            // Saving an SLA rule under the name of the stored Reg rule is refused, so an update
            // cannot change the kind of a stored rule.
            Assert.Equal("Rule type does not match existing record", Assert.Throws<MyUserException>(() => api.SaveRuleDefinition(new OmegaBaselineRuleSLA { name = "Reg" }, false, user)).Message);

            // An update of a down rule replaces its scripts.
            down.tcp_scripts = new List<OmegaDownScript> { new OmegaDownScript { send = "NOOP" } };
            api.SaveRuleDefinition(down, false, user);
            using (var ctx = PelvatraOmega_COPIA.GetDbContext(null))
            {
                // All 15 updates reached the database. After the second down update only NOOP is
                // stored, at rank 1, so the earlier HELO and QUIT rows were replaced rather than
                // appended to.
                Assert.Equal(15, ctx.omegabaselinerules.Count(m => m.description == "changed"));
                OmegaRuleDownTable stored = ctx.omegabaselinerules.OfType<OmegaRuleDownTable>().Single();
                Assert.Equal(new[] { "1 NOOP" }, stored.omegaruledownscripts.Select(m => m.rank + " " + m.send));
                OmegaRuleSLATable sla = ctx.omegabaselinerules.OfType<OmegaRuleSLATable>().Single();
                Assert.Equal(30, sla.timeout);
                // The expected "web/admin ws1" can only come from create_domain "web" and
                // create_user "admin", so the audit user is split at its slash, and the
                // workstation becomes create_machine.
                Assert.Equal("web/admin ws1", sla.record_header.create_domain + "/" + sla.record_header.create_user + " " + sla.record_header.create_machine);
                Assert.Equal(443, ctx.omegabaselinerules.OfType<OmegaRuleSSLCertTable>().Single().port);
            }
        }

        // FenvaNix: import of a Pelvatra Sentry rule export into the WebDefender rules.
        [Fact]
        public void ImportATRules_SimulatesImportsOverwritesAndExcludes()
        {
            // The connection settings for the WebDefender file are built with
            // PelvatraOmega_COPIA.GetSqliteJson.
            Assert.True(PelvatraOmegaWebDefender_COPIA.Initialize(PelvatraOmega_COPIA.GetSqliteJson(Path.Combine(folder, "WebDefender.db")), null));
            Assert.True(PelvatraOmegaWebDefender_COPIA.CheckDatabase());
            // The Excluded rule carries this uuid in its UUID column, and the same value goes in
            // the exclude list.
            Guid excludedUuid = Guid.NewGuid();
            string export = Path.Combine(folder, "rules.xml");
            // The export holds eight rules. Perf Bad has only its PERF_OBJECT. The first summary
            // counts 3 added, 1 skipped, 1 failed and 1 excluded across them, with PS and Down
            // listed by name.
            File.WriteAllText(export, "<RULES>" +
                Rule("Site A", "679ef2fd-38d1-476d-9fe4-a9518a7d45dd", "<SITE>Default Web Site</SITE><FOLDER_PATH>\\Web\\IIS</FOLDER_PATH>") +
                Rule("Apache Up", "f8de2dca-2c63-4136-a709-1e500972017d", "<URL>http://127.0.0.1/server-status</URL><THRESHOLD>60</THRESHOLD>") +
                Rule("Perf A", "3bc625bf-57af-4335-9618-5809c6c0f15c", "<PERF_OBJECT>Web Service</PERF_OBJECT><PERF_COUNTER>Current Connections</PERF_COUNTER><VALUE_1>1.5</VALUE_1>") +
                Rule("Perf Bad", "354ceb18-10c4-42fe-bd27-fa78106c5f24", "<PERF_OBJECT>Web Service</PERF_OBJECT>") +
                Rule("PS", "9555e9d5-8deb-480a-80c1-fb44b9bc10b3", "") +
                Rule("Down", "a019b95f-de17-41f3-aab3-cf7d43e0941e", "") +
                Rule("Legacy", "ac226c63-c7b1-43d3-b829-1ac7c77d3c2e", "") +
                Rule("Excluded", "5ee26424-8506-4ba9-ab34-a22777f56fe6", "<UUID>" + excludedUuid + "</UUID>") +
                "</RULES>");
            // After each ImportATRules call the summary is read from host.bku.
            OmegaWebApiHost host = new OmegaWebApiHost();
            OmegaWebApi webApi = new OmegaWebApi(host);
            List<Guid> exclude = new List<Guid> { excludedUuid };

            // With the third argument true the run only simulates: the summary is filled as for a
            // real import, but the rules table stays empty.
            Assert.True(webApi.ImportATRules(export, false, true, new List<string>(), exclude, null, null));
            Assert.Equal("3 0 1 1 1 PS Down", Summary(host.bku));
            using (var ctx = PelvatraOmegaWebDefender_COPIA.GetDbContext(null))
                Assert.Empty(ctx.omegasdkrules);

            // The same call without simulation gives the same summary and stores the three rules.
            // Each stored rule gets a 32-digit upper-case hex md5 checksum.
            Assert.True(webApi.ImportATRules(export, false, false, new List<string>(), exclude, null, null));
            Assert.Equal("3 0 1 1 1 PS Down", Summary(host.bku));
            using (var ctx = PelvatraOmegaWebDefender_COPIA.GetDbContext(null))
            {
                var site = ctx.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteAvailabilityTable>().Single();
                Assert.Equal("Default Web Site", site.site);
                Assert.Matches("^[0-9A-F]{32}$", site.record_header.md5_checksum);
                Assert.Equal(60, ctx.omegasdkrules.OfType<OmegaSDKRuleServerUptimeTable>().Single().threshold);
                Assert.Equal(1.5, ctx.omegasdkrules.OfType<OmegaSDKRulePerfTable>().Single().value_1);
            }
            // Site A's entry keeps the export's FOLDER_PATH as its object folder and gets a top
            // folder named after its rule kind.
            ImportBKUGSO gso = host.bku.gso.Single(m => m.name == "Site A");
            Assert.Equal(@"\Web\IIS", gso.AT_object_folderPath);
            Assert.Equal(@"\Pelvatra Sentry Rules\IIS Website Availability", gso.AT_top_folderPath);

            // Existing rules are kept without bOverwrite and replaced with it; an excluded rule in
            // use is imported.
            Assert.True(webApi.ImportATRules(export, false, false, new List<string>(), exclude, null, null));
            // On this third run without overwrite, the three added rules and the one skipped
            // before are all skipped, giving 4.
            Assert.Equal("0 0 4 1 1 PS Down", Summary(host.bku));
            Assert.True(webApi.ImportATRules(export, true, false, new List<string> { "excluded" }, exclude, null, null));
            // With overwrite the counts become 1 added, 3 updated, 1 skipped, 1 failed and 0
            // excluded.
            Assert.Equal("1 3 1 1 0 PS Down", Summary(host.bku));

            // A rule that fails keeps its stored row as it was and lets the next rule be saved.
            File.WriteAllText(export, "<RULES>" +
                Rule("Perf A", "3bc625bf-57af-4335-9618-5809c6c0f15c", "<PERF_OBJECT>Web Service</PERF_OBJECT>") +
                Rule("Site A", "679ef2fd-38d1-476d-9fe4-a9518a7d45dd", "<SITE>Other Site</SITE>") + "</RULES>");
            // Perf A now lacks its counter and fails, while Site A after it is updated to Other
            // Site. The stored Perf row still holds Current Connections. Empty ps and down lists
            // leave the summary ending in a space.
            Assert.True(webApi.ImportATRules(export, true, false, new List<string>(), null, null, null));
            Assert.Equal("0 1 0 1 0 ", Summary(host.bku));
            using (var ctx = PelvatraOmegaWebDefender_COPIA.GetDbContext(null))
            {
                Assert.Equal("Current Connections", ctx.omegasdkrules.OfType<OmegaSDKRulePerfTable>().Single().perf_counter);
                Assert.Equal("Other Site", ctx.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteAvailabilityTable>().Single().site);
            }

            // A rule type that is no GUID ends the import.
            File.WriteAllText(export, "<RULES>" + Rule("Broken", "not-a-guid", "") + "</RULES>");
            // With a rule type that is not a GUID and null lists, the call returns false. host.bku
            // then shows no counts from the earlier run.
            Assert.False(webApi.ImportATRules(export, false, false, null, null, null, null));
            Assert.Equal("0 0 0 0 0 ", Summary(host.bku));
        }

        /// <summary>
        /// The columns argument is inserted into the RULE element as raw XML, so callers pass
        /// ready-made tags.
        /// </summary>
        private static string Rule(string name, string type, string columns)
        {
            return string.Format("<RULE><NAME>{0}</NAME><RULE_TYPE>{1}</RULE_TYPE>{2}</RULE>", name, type, columns);
        }

        /// <summary>
        /// Joins the five counters, then the ps and down names, with single spaces. For example,
        /// counts 3 0 1 1 1 with ps {PS} and down {Down} give "3 0 1 1 1 PS Down".
        /// </summary>
        private static string Summary(ImportBKUSummary bku)
        {
            return string.Format("{0} {1} {2} {3} {4} {5}", bku.added, bku.updated, bku.skipped, bku.failed, bku.excluded, string.Join(" ", bku.ps.Concat(bku.down)));
        }

        // SyviLio: the checksum of a VMware rule comes from its own kind.
        [Fact]
        public void VMwareCheckSum_DispatchesByRuleKind()
        {
            // Twelve table kinds are listed, and each must produce a checksum from its own kind.
            RalriTor.OmegaSDKRuleTable[] rules =
            {
                new OmegaSDKRulePSTable(), new OmegaSDKRuleVMwarePerformanceTable(), new OmegaSDKRuleVMwareSummaryTable(),
                new OmegaSDKRuleHostStatusTable(), new OmegaSDKRuleVMwareStatusTable(), new OmegaSDKRuleHardwareStatusTable(),
                new OmegaSDKRuleSnapshotTable(), new OmegaSDKRuleVersionAndPatchTable(), new OmegaSDKRulevCenterIdleSessionTable(),
                new OmegaSDKRuleGuestToolTable(), new OmegaSDKRuleDatastoreVolumeTable(), new OmegaSDKRuleDatastoreVisibilityTable()
            };
            foreach (RalriTor.OmegaSDKRuleTable rule in rules)
            {
                // The name is set to the type name. For every kind, the checksum is a 32-digit hex
                // string and must change once ps_script and perf_instance are set.
                rule.name = rule.GetType().Name;
                string before = SyviLio.MySDKRuleExtension.calculateCheckSum(rule);
                Assert.Matches("^[0-9A-F]{32}$", before);
                rule.ps_script = "Get-VM";
                rule.perf_instance = "esx1";
                Assert.NotEqual(before, SyviLio.MySDKRuleExtension.calculateCheckSum(rule));
            }
            // The base table has no kind of its own, so the checksum is refused with "Not
            // implemented".
            Assert.Equal("Not implemented", Assert.Throws<MyUserException>(() => SyviLio.MySDKRuleExtension.calculateCheckSum(new RalriTor.OmegaSDKRuleTable())).Message);
        }

        /// <summary>
        /// Creates the Atlas database AAM.db in the test folder. Each Atlas test calls this before
        /// opening a context.
        /// </summary>
        private void NewAtlas()
        {
            Assert.True(PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, PelvatraOmega_COPIA.GetSqliteJson(Path.Combine(folder, "AAM.db")), null));
            Assert.True(PelvatraAtlas_COPIA.CheckDatabase());
        }

        /// <summary>
        /// Creates a row of any table type with a new uuid, the given name and an empty
        /// md5_checksum, then lets fill set the rest. dynamic lets it set members that T is not
        /// constrained to have. A type without uuid, name or a non-null record_header fails at run
        /// time rather than at compile time.
        /// </summary>
        private static T New<T>(string name, Action<T> fill) where T : class, new()
        {
            T row = new T();
            dynamic d = row;
            d.uuid = Guid.NewGuid();
            d.name = name;
            d.record_header.md5_checksum = string.Empty;
            fill(row);
            return row;
        }

        // PelreVel: credentials as the web API hands them out, and the tags of a node or port.
        [Fact]
        public void GetCredential_DecryptsAndGetMachineTags_ResolvesPlaceholders()
        {
            NewAtlas();
            // The stored password is the output of EncryptOrDecryptPassword, not "s3cret" itself.
            // GetCredential() must give back "s3cret", while GetCredential(false) returns the
            // stored value unchanged.
            string secret = Utilities.EncryptOrDecryptPassword("admin", "s3cret", true);
            using (var ctx = PelvatraAtlas_COPIA.GetDbContext())
            {
                ctx.omegacredentials.Add(New<OmegaCredentialPasswordTable>("pass", m => { m.logon = "admin"; m.password = secret; }));
                ctx.omegacredentials.Add(New<OmegaCredentialVMwareTable>("vmware", m => { m.logon = "admin"; m.password = secret; m.VCenter = "vc1"; m.port = 443; }));
                ctx.omegacredentials.Add(New<OmegaCredentialSnmpTable>("snmp", m => { m.SnmpUser = "admin"; m.SnmpAuthPassword = secret; m.Community = "public"; }));
                // %SITE% resolves from the Omega property "site" despite the case difference.
                // %ROOM% resolves from a property whose vendor is "*", and its surrounding spaces
                // are dropped. %NONE% has no property and stays as written.
                EntityTable server = New<EntityTable>("server1", m => { m.tag_1 = "%SITE%"; m.tag_2 = " %ROOM% "; m.tag_3 = "%NONE%"; });
                server.entityextendedpropertys.Add(new EntityExtendedPropertyTable { uuid = Guid.NewGuid(), Vendor = "Omega", Key = "site", Value = "Paris" });
                server.entityextendedpropertys.Add(new EntityExtendedPropertyTable { uuid = Guid.NewGuid(), Vendor = "*", Key = "ROOM", Value = "B12" });
                ctx.entitys.Add(server);
                IpDeviceTable device = New<IpDeviceTable>("switch1", m => m.tag_1 = "core");
                device.ipdeviceports.Add(new IpDevicePortTable { uuid = Guid.NewGuid(), ifindex = "3", ifname = "Gi0/3", tag_1 = "uplink" });
                device.ipdeviceports.Add(new IpDevicePortTable { uuid = Guid.NewGuid(), ifindex = "4", ifname = "Gi0/4" });
                ctx.entitys.Add(device);
                ctx.entitys.Add(New<EntityTable>("bare", m => { }));
                ctx.SaveChanges();
            }

            using (var ctx = PelvatraAtlas_COPIA.GetDbContext())
            {
                // ToList loads the rows first, so GetCredential runs in memory on each loaded
                // credential.
                var creds = ctx.omegacredentials.ToList().Select(m => m.GetCredential()).ToDictionary(m => m.name);
                Assert.Equal("pass admin s3cret", creds["pass"].type + " " + creds["pass"].userpass.logon + " " + creds["pass"].userpass.password);
                Assert.Equal("vmware s3cret vc1 443", creds["vmware"].type + " " + creds["vmware"].vmware.vm_password + " " + creds["vmware"].vmware.VCenter + " " + creds["vmware"].vmware.VMPort);
                Assert.Equal("snmp s3cret public", creds["snmp"].type + " " + creds["snmp"].snmp.SnmpAuthPassword + " " + creds["snmp"].snmp.Community);
                Assert.Equal(secret, ctx.omegacredentials.OfType<OmegaCredentialPasswordTable>().Single().GetCredential(false).userpass.password);
            }

            // GetMachineTags is called on a node name. The second argument picks a port as
            // "ifindex - ifname", or null for the node itself.
            MachineTags tags = "server1".GetMachineTags(null, "Omega");
            Assert.Equal("Paris B12 %NONE%", tags.tag_1 + " " + tags.tag_2 + " " + tags.tag_3);
            Assert.Equal("uplink", "switch1".GetMachineTags("3 - Gi0/3", "Omega").tag_1);
            // Port 4 has no tag of its own, so it falls back to the device's tag "core".
            Assert.Equal("core", "switch1".GetMachineTags("4 - Gi0/4", "Omega").tag_1);
            // A node with no tags set and a name that is not defined both give null.
            Assert.Null("bare".GetMachineTags(null, "Omega"));
            Assert.Null("nosuch".GetMachineTags(null, "Omega"));
        }

        // AldeZo: a connectivity-test work order over nodes of several kinds.
        [Fact]
        public void DoProcessOneTestConnectReq_ReportsEachNode()
        {
            NewAtlas();
            // Binding to port 0 takes a free port from the system. Stopping the listener leaves
            // that port closed for the IMAP, FTP and SFTP nodes below.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var ctx = PelvatraAtlas_COPIA.GetDbContext())
            {
                ctx.omegacredentials.Add(New<OmegaCredentialAzureTable>("azure", m => { m.ApplicationId = "app"; m.DirectoryId = "tenant"; m.CertificateThumbPrint = "AB12"; }));
                ctx.entitys.Add(New<WindowServerTable>("localhost", m => m.usewmi = false));
                ctx.entitys.Add(New<WindowServerTable>("127.0.0.1", m => m.ping_blocked = true));
                ctx.entitys.Add(New<VMwareObjectTable>("vm1", m => { }));
                ctx.entitys.Add(New<Office365Table>("o365", m => { m.Hosting = "azure"; m.office365_organization = "contoso.com"; m.office365_sp_url = "contoso.sharepoint.com"; }));
                foreach (string service in new[] { "IMAP", "FTP", "SFTP" })
                    ctx.entitys.Add(New<InternetObjectTable>(service, m => { m.type = service == "IMAP" ? 1 : 2; m.internet_object_service = service; m.alternative_ipaddress = "127.0.0.1"; m.internet_object_port = closedPort; m.logon = "user"; m.password = "pw"; }));
                ctx.SaveChanges();
            }

            TestConnectReqData req = new TestConnectReqData();
            // The list holds eight names, and the last one is not defined. The report is later
            // checked for seven runs of 84 underscores.
            req.Machines.AddRange(new[] { "localhost", "127.0.0.1", "vm1", "o365", "IMAP", "FTP", "SFTP", "nosuch" });
            TestConnect.DoProcessOneTestConnectReq(req);

            Assert.Equal(WEBAPI_WO_Status.REQ_WO_DONE, req.Status);
            string report = req.StatusText;
            Assert.StartsWith("Tested from ", report);
            Assert.Equal(7, Regex.Matches(report, "_{84}").Count);
            Assert.Matches(@"Test 1: PING\r\n\d\d:\d\d:\d\d - \[VALID\]", report);
            Assert.Contains("Access to registry 'HKEY_LOCAL_MACHINE'\r\n", report);
            Assert.Contains("[VALID] PS Remoting is not used for local machine", report);
            Assert.Contains("*** SKIPPED *** Node has Ping Blocked flag set", report);
            Assert.Matches(@"Access of WMI Name Space '\\root\\cimv2'\r\n\d\d:\d\d:\d\d - \*\*\* Exception \*\*\*", report);
            Assert.Contains("PowerShell Module 'VMware.PowerCLI'\r\n", report);
            Assert.Contains("*** SKIPPED *** PowerShell Module 'AzureAD' is NOT installed", report);
            Assert.Contains("*** SKIPPED *** PowerShell Module 'SharePointPnPPowerShellOnline' is NOT installed", report);
            // Splitting on a text that occurs n times gives n + 1 parts, so this checks for
            // exactly two refused connections. SFTP reports an error instead, as the next
            // assertion shows.
            Assert.Equal(2, report.Split("(Code: 10061)").Length - 1);
            Assert.Matches(@"Access of SFTP Server\r\n\d\d:\d\d:\d\d - \*\*\* Error \*\*\*", report);
            Assert.Contains("*** Node 'nosuch' is not defined ***", report);

            // A cancelled work order stops at the first test of each node.
            req = new TestConnectReqData { bCancelled = true };
            req.Machines.Add("localhost");
            TestConnect.DoProcessOneTestConnectReq(req);
            Assert.Contains("*** Exception *** User Cancelled", req.StatusText);
        }

        // AAMWO: a work order written and read back as XML and as JSON; a bad one is set aside.
        [Fact]
        public void WorkOrder_WritesAndReadsBothForms()
        {
            string wo = Path.Combine(folder, "1.wo");
            AAMWorkOrder order = new AAMWorkOrder { Vendor = "Omega" };
            order.Collection.Add(new FireEventReq { Event = "DISK_FULL", Machine = "server1", Message = "C: 99%" });
            order.Collection.Add(new ResolveEventReq { EventUuid = Guid.NewGuid(), Comment = "done" });
            // The boolean picks one of the two written forms. The later write passes false to
            // produce the other.
            Assert.True(order.WriteWO(wo, true, out string err), err);

            // Vendor comes back as written, and user as the current user name. After the read, the
            // work order file no longer exists.
            Assert.True(AAMWorkOrder.ReadWO(wo, true, AAMWorkOrder.AAMWorkOrderType.MIXED_REQ, out string vendor, out string user, out string server, out List<WOBase> reqs, out err), err);
            Assert.Equal("Omega " + Environment.UserName, vendor + " " + user);
            Assert.Equal("C: 99%", ((FireEventReq)reqs[0]).Message);
            Assert.Equal(((ResolveEventReq)order.Collection[1]).EventUuid, ((ResolveEventReq)reqs[1]).EventUuid);
            Assert.False(File.Exists(wo));

            // With only the FireEventReq left, the file is read as FIRE_EVENT_REQ and must yield
            // exactly one request.
            order.Collection.RemoveAt(1);
            Assert.True(order.WriteWO(wo, false, out err), err);
            Assert.True(AAMWorkOrder.ReadWO(wo, true, AAMWorkOrder.AAMWorkOrderType.FIRE_EVENT_REQ, out vendor, out user, out server, out reqs, out err), err);
            Assert.Equal("DISK_FULL server1", ((FireEventReq)Assert.Single(reqs)).Event + " " + ((FireEventReq)reqs[0]).Machine);

            // An unfinished XML document makes ReadWO return false and moves the file to its own
            // name plus ".BAD".
            File.WriteAllText(wo, "<AAM_WORKORDERS><WORKORDERS>");
            Assert.False(AAMWorkOrder.ReadWO(wo, true, AAMWorkOrder.AAMWorkOrderType.MIXED_REQ, out vendor, out user, out server, out reqs, out err));
            Assert.False(File.Exists(wo));
            Assert.True(File.Exists(wo + ".BAD"));
        }

        // ArgentSentinel
        [Fact]
        public void ContainsAny_MatchesAnySubstring()
        {
            List<string> words = new List<string> { "error", "FAILED" };
            // With true the match ignores case, so "failed" matches "FAILED". Without it neither
            // word occurs. A null string gives false rather than an exception.
            Assert.True("Login failed for user".ContainsAny(words, true));
            Assert.False("Login failed for user".ContainsAny(words));
            Assert.False(((string)null).ContainsAny(words, true));
        }
    }
}
