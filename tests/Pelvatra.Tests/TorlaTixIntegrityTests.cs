/*
 * Runs the TorlaTix tool's /integrity and /send jobs as separate processes and checks the logs,
 * issue CSVs, zips, mails and uploads they leave behind. StandIn starts a helper program built
 * under stubs/ and buffers its standard output, so a test can wait for a line such as a ready
 * message or a proxy setting. IntegritySite is built once for the test class. It makes its own
 * TorlaTixEngine, starts an SMTP receiver on a free loopback port, writes MailConfig.xml, and
 * seeds the GSO, Omega and AAM databases before any test runs. Each test then runs the tool and
 * reads what it wrote.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using AAM_DAL;
using AAM_DATA.Models;
using PelvatraCommon;
using PelvatraGSO_DAL;
using PelvatraGSO_DATA.Models;
using PelvatraOmega_DAL;
using PelvatraOmega_DATA.Models;
using PelvatraUrgentMessage;
using Xunit;

namespace Pelvatra.Tests
{
    /// <summary>
    /// A stand-in program from stubs/ run from its build output, with what it printed so far.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// The helper process; Dispose kills it together with any child processes.
        /// </summary>
        readonly Process process;
        /// <summary>
        /// Written by the OutputDataReceived handler on another thread and read by WaitFor, so
        /// every access takes a lock on it.
        /// </summary>
        readonly StringBuilder output = new StringBuilder();

        /// <summary>
        /// Starts the helper named by name with args and begins reading its output at once.
        /// </summary>
        public StandIn(string name, params string[] args)
        {
            string root = AppContext.BaseDirectory;
            // Climbs parent folders until one holds Pelvatra.sln, which is the repository root.
            while (!File.Exists(Path.Combine(root, "Pelvatra.sln")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            // The test build's path below tests/Pelvatra.Tests (for example bin/Debug/net10.0) is
            // reused under stubs/<name>, so the helper comes from the same configuration. Its
            // executable has the same name as its folder.
            string bin = Path.GetRelativePath(Path.Combine(root, "tests", "Pelvatra.Tests"), AppContext.BaseDirectory);
            process = new Process { StartInfo = new ProcessStartInfo(Path.Combine(root, "stubs", name, bin, name), args) { RedirectStandardOutput = true } };
            // At end of stream e.Data is null, and AppendLine then adds only an empty line.
            process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.Start();
            // Without BeginOutputReadLine, OutputDataReceived never fires and WaitFor would time
            // out.
            process.BeginOutputReadLine();
        }

        /// <summary>
        /// The rest of the first line printed that starts with prefix.
        /// </summary>
        public string WaitFor(string prefix)
        {
            // Polls every 50 ms for up to 30 seconds. The whole buffer is rescanned each time, so
            // a later call with the same prefix finds the same line again.
            for (Stopwatch started = Stopwatch.StartNew(); started.Elapsed.TotalSeconds < 30; Thread.Sleep(50))
            {
                lock (output)
                {
                    // Splits on '\n', and the Trim below removes any '\r'. For example, prefix
                    // "SmtpReceiver on" and the line "SmtpReceiver on port 2525" give "port 2525".
                    string line = output.ToString().Split('\n').FirstOrDefault(m => m.StartsWith(prefix));
                    if (line != null)
                        return line.Substring(prefix.Length).Trim();
                }
            }
            // The message carries everything printed so far, so a failure shows what the helper
            // did print.
            throw new TimeoutException("No " + prefix + " in: " + output);
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree; the wait afterwards is capped at five
            // seconds.
            process.Kill(true);
            process.WaitForExit(5000);
            process.Dispose();
        }
    }

    /// <summary>
    /// An engine of its own (integrity reads every table) laid out as an installed Primary: the
    /// Alert Mechanism's MailConfig.xml pointing at the SMTP stand-in, two Primary Generators
    /// (this machine and an unreachable NODE2), a Secondary and an Offload
    /// Generator whose homes hold warning logs, two relators, baseline rules, an email alert and
    /// two pending events.
    /// </summary>
    public sealed class IntegritySite : IDisposable
    {
        /// <summary>
        /// A separate engine gives fresh databases and folders. Its constructor points this
        /// process's DALs at them, so the seeding below lands in this engine and not in the
        /// collection's.
        /// </summary>
        public readonly TorlaTixEngine Engine = new TorlaTixEngine();
        /// <summary>
        /// Folder passed to the SMTP receiver as its first argument; tests count and read the mail
        /// files there.
        /// </summary>
        public readonly string Mails;
        readonly StandIn smtp;

        public IntegritySite()
        {
            // Generator homes go under Engine.Home/homes. Log returns each home so it can be
            // stored as that generator's home_path.
            string home = Engine.Home, homes = Path.Combine(home, "homes");
            string primary = Log(Path.Combine(homes, "PelvatraOmega"), "p.txt");
            // A file directly in the Primary's LOGS folder, outside Warning_And_Errors; the first
            // test expects it in the Primary zip.
            File.WriteAllText(Path.Combine(primary, "LOGS", "OMEGA_SVC_PERF_STAT.TXT"), "stat");
            // The Alert Mechanism home has its own warning file, which the first test also expects
            // in the Primary zip.
            Log(Path.Combine(homes, "PelvatraAlertMechanism"), "Email_Warning_And_Errors.txt");

            // Binding to port 0 makes the system pick a free port; the listener is then stopped so
            // the receiver can bind that number.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Mails = Path.Combine(home, "mails");
            smtp = new StandIn("SmtpReceiver", Mails, "--port", port.ToString());
            // Blocks until the receiver prints its ready line, so no /integrity run mails before
            // the receiver is listening.
            smtp.WaitFor("SmtpReceiver on");

            // Without the registry the tool reads the Alert Mechanism's home through its share,
            // \\MACHINE\PelvatraAlertMechanism, a path relative to the current folder here.
            string aam = Directory.CreateDirectory(Path.Combine(home, $@"\\{Environment.MachineName}\PelvatraAlertMechanism")).FullName;
            using (StreamWriter writer = new StreamWriter(Path.Combine(aam, "MailConfig.xml")))
                new XmlSerializer(typeof(MailConfig)).Serialize(writer, new MailConfig
                {
                    UrgentEmailAddress = "ops@customer.example",
                    internet_send_configuration = new SmtpConfiguration { server = "127.0.0.1", port = port }
                });

            using (var gso = PelvatraGSO_COPIA.GetDbContext())
            {
                // core = 4 produces the "Processor Core# = 4 (<8)" warning. NODE2 gets no home, so
                // it yields no zip.
                gso.omegamotors.Add(new OmegaMotorTable { uuid = Guid.NewGuid(), name = Environment.MachineName, NETBIOS = Environment.MachineName, home_path = primary, core = 4 });
                gso.omegamotors.Add(new OmegaMotorTable { uuid = Guid.NewGuid(), name = "NODE2", NETBIOS = "NODE2" });
                // Local holds the entities just added, and each one's record header is initialized
                // before SaveChanges.
                foreach (var motor in gso.omegamotors.Local)
                    motor.record_header.Initialize(true);
                gso.SaveChanges();
            }

            using (var omega = PelvatraOmega_COPIA.GetDbContext())
            {
                // SEC1 and OFF1 share this machine's NETBIOS name but have separate homes, so each
                // yields its own zip named by generator name and role.
                omega.omegadaughters.Add(new OmegaDaughterTable { uuid = Guid.NewGuid(), name = "SEC1", NETBIOS = Environment.MachineName, home_path = Log(Path.Combine(homes, "SEC1", "PelvatraOmega"), "s.txt") });
                omega.omegaagents.Add(new OmegaAgentTable { uuid = Guid.NewGuid(), name = "OFF1", NETBIOS = Environment.MachineName, home_path = Log(Path.Combine(homes, "OFF1", "PelvatraOmega"), "o.txt") });

                // Of Disk Watch's three rules, BASE_CPU is in the baseline. xyz_MEM is in the
                // baseline with an abnormal prefix and no comment. BASE_GONE has no baseline
                // entry, which makes it the invalid rule.
                OmegaRelatorTable production = new OmegaRelatorTable { uuid = Guid.NewGuid(), name = "Disk Watch", pool_id = 0 };
                foreach (string rule in new[] { "BASE_CPU", "xyz_MEM", "BASE_GONE" })
                    production.omegarelatorrules.Add(new OmegaRelatorRuleTable { uuid = Guid.NewGuid(), rule = rule });
                // A test-mode relator with one email alert and no monitoring groups. The default
                // report leaves it out, while /all reports that it monitors no nodes.
                OmegaRelatorTable test = new OmegaRelatorTable { uuid = Guid.NewGuid(), name = "Trial Watch", testmode = true, pool_id = 1 };
                test.omegarelatoralerts.Add(new OmegaRelatorAlertTable { uuid = Guid.NewGuid(), alert = "EMAIL_OPS" });
                omega.omegarelators.Add(production);
                omega.omegarelators.Add(test);

                // BASE_DISK is used by no relator. xyz_MEM's null console comment gives the
                // empty-comment warning.
                foreach (var rule in new[] { ("BASE_CPU", "CPU"), ("BASE_DISK", "Disk"), ("xyz_MEM", null) })
                    omega.omegabaselinerules.Add(new OmegaRuleSLATable { name = rule.Item1, console_comment = rule.Item2 });
                // Initializes the record_header of each tracked entity that has one; ?. and as
                // pass over types without such a property.
                foreach (var entry in omega.ChangeTracker.Entries())
                    (entry.Entity.GetType().GetProperty("record_header")?.GetValue(entry.Entity) as RalriTor.record_header)?.Initialize(true);
                omega.SaveChanges();
            }

            using (var aamDb = AAM_COPIA.GetDbContext())
            {
                // The EWS mail type is what yields "EWS EMAIL IS NOT CONFIGURED" for EMAIL_OPS in
                // the /all report.
                aamDb.alerts.Add(new AlertEmailTable { uuid = Guid.NewGuid(), name = "EMAIL_OPS", EmailType = (int)MailType.EWS });
                // Two identical pending events (status 0) give "Pending Event# = 2" in the log.
                for (int i = 0; i < 2; i++)
                    aamDb.eventconsoles.Add(new EventConsoleTable { uuid = Guid.NewGuid(), relator = "Disk Watch", machine = "NODE2", rule = "BASE_CPU", status = 0 });
                foreach (var entry in aamDb.ChangeTracker.Entries())
                {
                    // Unlike the Omega loop, this casts directly. Headers get the current UTC time
                    // and a constant 32-character checksum instead of Initialize.
                    var header = (RalriTor.record_header)entry.Entity.GetType().GetProperty("record_header").GetValue(entry.Entity);
                    header.create_time_utc = header.modify_time_utc = DateTime.UtcNow;
                    header.md5_checksum = "0123456789abcdef0123456789abcdef";
                }
                aamDb.SaveChanges();
            }
        }

        /// <summary>
        /// A generator home with one file in LOGS/Warning_And_Errors.
        /// </summary>
        static string Log(string home, string file)
        {
            // CreateDirectory also makes any missing parents. For example, Log(x, "s.txt") writes
            // x/LOGS/Warning_And_Errors/s.txt containing "warning in s.txt".
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(home, "LOGS", "Warning_And_Errors")).FullName, file), "warning in " + file);
            return home;
        }

        /// <summary>
        /// Runs /integrity with these switches; returns what it printed and its work folder.
        /// </summary>
        public (string Output, string Folder) Integrity(params string[] switches)
        {
            // CreateDirectory leaves an existing folder and its mails in place, so tests can
            // compare mail counts before and after a run.
            Directory.CreateDirectory(Mails);
            // Runs in this site's engine folder, not in the collection engine's.
            var (code, output) = Engine.Run(new[] { "/integrity" }.Concat(switches).ToArray());
            Assert.True(code == 0, output);
            // Exactly one line must name the log; 19 is the length of "See detail in log: ".
            string log = output.Split('\n').Single(m => m.StartsWith("See detail in log: ")).Substring(19).Trim();
            // The log must sit two folder levels below Home, as in Home/X/Y/log. Its folder is the
            // run's work folder, which holds the CSV and the zips.
            Assert.Equal(Engine.Home, Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(log))));
            return (File.ReadAllText(log), Path.GetDirectoryName(log));
        }

        public void Dispose()
        {
            // The receiver is stopped before the engine deletes its folder, which contains the
            // mails folder.
            smtp.Dispose();
            Engine.Dispose();
        }
    }

    /// <summary>
    /// Shares the collection engine with the other TorlaTix tests and also gets one IntegritySite
    /// built for all tests in this class.
    /// </summary>
    [Collection("TorlaTix")]
    public class TorlaTixIntegrityTests : IClassFixture<IntegritySite>, IDisposable
    {
        readonly TorlaTixEngine engine;
        readonly IntegritySite site;

        public TorlaTixIntegrityTests(TorlaTixEngine engine, IntegritySite site)
        {
            this.engine = engine;
            this.site = site;
        }

        /// <summary>
        /// Ordinal order puts uppercase before lowercase, so "OMEGA_SVC_PERF_STAT.TXT" sorts before
        /// "p.txt" whatever the culture.
        /// </summary>
        static string[] Sorted(IEnumerable<string> names)
        {
            return names.OrderBy(m => m, StringComparer.Ordinal).ToArray();
        }

        static string[] Zips(string folder)
        {
            return Sorted(Directory.GetFiles(folder, "*.zip").Select(Path.GetFileName));
        }

        /// <summary>
        /// FullName includes any folder inside the archive, so the flat expected names also check
        /// that the zips contain no subfolders.
        /// </summary>
        static string[] Entries(string zip)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zip))
                return Sorted(archive.Entries.Select(m => m.FullName));
        }

        [Fact]
        public void IntegrityWritesIssuesLogAndZips()
        {
            // Mail count before the run; without /email or /all this run must add no mail.
            int mails = Directory.GetFiles(site.Mails).Length;
            var (log, folder) = site.Integrity();

            // 38 test cases by default; /exclude_runtime_data drops this to 33.
            Assert.Contains("Test Cases: 38", log);
            string csv = File.ReadAllText(Path.Combine(folder, "Integrity_Check_Issues.csv"));
            // The CSV in the work folder must equal the copy kept in Engine.Home/LOGS.
            Assert.Equal(csv, File.ReadAllText(Path.Combine(site.Engine.Home, "LOGS", "Integrity_Check_Issues.csv")));
            Assert.Contains($"1,Generator Hardware and Status,Warning,Primary Generator,{Environment.MachineName},\"Hardware,Processor\",Processor Core# = 4 (<8)", csv);
            Assert.Contains("Error,Relator,Disk Watch,\"Relator,Invalid Rule\",Rule BASE_GONE (Pelvatra Omega Baseline) is INVALID", csv);
            Assert.Contains("Warning,Pelvatra Omega Baseline,xyz_MEM,Console Comment,Empty Console Comment in Rule (Used by Relator 'Disk Watch')", csv);
            Assert.Contains("Rule xyz_MEM (Pelvatra Omega Baseline) has ABNORMAL name prefix (Normal: BASE_)", csv);
            // BASE_CPU is valid, prefixed and commented, so it appears in no row at all.
            Assert.DoesNotContain("BASE_CPU", csv);
            // Test-mode relators are left out of the default report.
            Assert.DoesNotContain("Trial Watch", csv);

            // The pending events are counted in AAM.db, the time of each pooled generator is
            // asked for (netapi32 is Windows only), and SQL Server checks are skipped.
            Assert.Contains("Pending Event# = 2 (<100)", log);
            Assert.Contains($"Could not read Server Time from Generator '{Environment.MachineName}'", log);
            Assert.Contains("Could not read Server Time from Generator 'NODE2'", log);
            Assert.Contains("SKIPPED checking SQL Server Edition", log);
            // No single check may end in an unhandled exception.
            Assert.DoesNotContain("FATAL Unhandled Exception in Test", log);

            // NODE2's share is out of reach, so it has no zip; the Offload zip is named apart.
            Assert.Equal(Sorted(new[] { "OFF1.Offload.Warning_And_Errors.zip", $"{Environment.MachineName}.Primary.Warning_And_Errors.zip", "SEC1.Secondary.Warning_And_Errors.zip" }), Zips(folder));
            // The Primary zip also holds the Alert Mechanism's warning file and the LOGS stat file
            // beside its own p.txt.
            Assert.Equal(new[] { "Email_Warning_And_Errors.txt", "OMEGA_SVC_PERF_STAT.TXT", "p.txt" }, Entries(Path.Combine(folder, $"{Environment.MachineName}.Primary.Warning_And_Errors.zip")));
            Assert.Equal(new[] { "o.txt" }, Entries(Path.Combine(folder, "OFF1.Offload.Warning_And_Errors.zip")));
            Assert.Equal(mails, Directory.GetFiles(site.Mails).Length);
        }

        /// <summary>
        /// /all adds test-mode relators and email alerts to the report, and /email adds a recipient
        /// next to the configured urgent address.
        /// </summary>
        [Fact]
        public void IntegrityAllMailsReportWithAttachments()
        {
            // Mails already present are recorded first, so Except finds the single mail this run
            // adds, whatever earlier tests left.
            string[] mails = Directory.GetFiles(site.Mails, "*.eml");
            var (log, folder) = site.Integrity("/all", "/email:it@customer.example");

            string csv = File.ReadAllText(Path.Combine(folder, "Integrity_Check_Issues.csv"));
            Assert.Contains("Warning,Relator,Trial Watch,\"Monitoring Group,Relator\",No nodes are monitored by this Relator", csv);
            Assert.Contains("Warning,Email Alert,EMAIL_OPS,\"Alert,Email\",EWS EMAIL IS NOT CONFIGURED", csv);
            Assert.Contains("Successfully Sent Out Test Results: ops@customer.example,it@customer.example", log);

            string mail = Directory.GetFiles(site.Mails, "*.eml").Except(mails).Single();
            string text = File.ReadAllText(mail);
            Assert.Contains("Subject: Pelvatra Omega Integrity Check", text);
            Assert.Contains("ops@customer.example", text);
            Assert.Contains("it@customer.example", text);
            // The receiver stores attachments in a folder named like the mail without its .eml
            // extension.
            string attachments = Path.ChangeExtension(mail, null);
            // Every zip plus the issues CSV must be attached, no other file, and each must match
            // byte for byte.
            string[] sent = Directory.GetFiles(folder, "*.zip").Append(Path.Combine(folder, "Integrity_Check_Issues.csv")).ToArray();
            Assert.Equal(sent.Select(Path.GetFileName).OrderBy(m => m), Directory.GetFiles(attachments).Select(Path.GetFileName).OrderBy(m => m));
            foreach (string file in sent)
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(attachments, Path.GetFileName(file))));
        }

        [Fact]
        public void IntegrityExcludeRuntimeDataSkipsZips()
        {
            var (log, folder) = site.Integrity("/exclude_runtime_data");

            // Five fewer cases than the default, while the issues CSV is still written.
            Assert.Contains("Test Cases: 33", log);
            Assert.DoesNotContain("Retrieve Latest Warning And Errors", log);
            Assert.True(File.Exists(Path.Combine(folder, "Integrity_Check_Issues.csv")));
            Assert.Empty(Zips(folder));
        }

        [Fact]
        public void SendUploadsEachFileToVendor()
        {
            string dir = Directory.CreateTempSubdirectory("send-").FullName;
            string first = Path.Combine(dir, "trace.bin"), second = Path.Combine(dir, "notes.txt");
            // 70000 bytes of the pattern (m*7) mod 256, more than 65536 bytes.
            File.WriteAllBytes(first, Enumerable.Range(0, 70000).Select(m => (byte)(m * 7)).ToArray());
            File.WriteAllText(second, "second file");
            string received = Path.Combine(dir, "received");
            // With port 0 the helper picks its own port and prints the proxy and certificate-file
            // settings as export lines.
            using (StandIn cloud = new StandIn("CloudStandIn", received, "--port", "0"))
            {
                string proxy = cloud.WaitFor("export HTTPS_PROXY="), certificates = cloud.WaitFor("export SSL_CERT_FILE=");
                string[] names = { "HTTPS_PROXY", "SSL_CERT_FILE", "NO_PROXY", "no_proxy" };
                // Saved so the finally block can restore them; the tool's process inherits this
                // process's environment.
                string[] saved = names.Select(Environment.GetEnvironmentVariable).ToArray();
                try
                {
                    Environment.SetEnvironmentVariable("HTTPS_PROXY", proxy);
                    Environment.SetEnvironmentVariable("SSL_CERT_FILE", certificates);
                    // Both spellings of the no-proxy list are cleared, so no host is exempted from
                    // HTTPS_PROXY.
                    Environment.SetEnvironmentVariable("NO_PROXY", null);
                    Environment.SetEnvironmentVariable("no_proxy", null);
                    // Both files go in one comma-separated /file switch.
                    var (code, output) = engine.Run("/send", "/from:me@customer.example", "/email:support@vendor.example", "/file:" + first + "," + second);
                    Assert.True(code == 0, output);
                    Assert.Contains("Download link: https://send2.vendor.example/download/002", output);
                }
                finally
                {
                    for (int i = 0; i < names.Length; i++)
                        Environment.SetEnvironmentVariable(names[i], saved[i]);
                }
            }
            // The receiver numbers uploads in order with a three-digit prefix, so the first file
            // becomes 001-trace.bin.
            Assert.Equal(File.ReadAllBytes(first), File.ReadAllBytes(Path.Combine(received, "001-trace.bin")));
            Assert.Equal(File.ReadAllBytes(second), File.ReadAllBytes(Path.Combine(received, "002-notes.txt")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SendRefusesRecipientOutsideVendorDomains()
        {
            // Two recipients separated by ';', one outside the vendor domains, must fail the whole
            // job.
            var (code, output) = engine.Run("/send", "/from:me@customer.example", "/email:support@vendor.example;friend@mail.example", "/file:" + engine.Home + "/TorlaTix.dll");
            Assert.NotEqual(0, code);
            Assert.Contains("To addresses should use Pelvatra's domains", output);
        }

        /// <summary>
        /// xUnit disposes the class instance after each test, so every test starts with the
        /// collection engine's databases.
        /// </summary>
        public void Dispose()
        {
            // The site's engine took the DALs of this process; give them back.
            engine.Initialize();
        }
    }
}
