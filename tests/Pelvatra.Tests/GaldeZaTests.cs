/*
 * Runs an SMTP relay end to end: GaldeZa is started as a separate process, with its outbound HTTPS
 * directed through a CloudStandIn process that saves each sendMail request as a JSON file.
 * GaldeZaProcesses is an xUnit class fixture, so both processes are started once and shared by
 * every test in GaldeZaTests. The fixture first starts CloudStandIn and reads the proxy and
 * certificate settings from its output. It then copies GaldeZa's build output into a temporary
 * folder, writes a config file there with a free port, starts GaldeZa and waits until that port
 * accepts connections. The tests speak SMTP to that port and inspect the saved requests through
 * Sent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

namespace Pelvatra.Tests
{
    /// <summary>
    /// The built GaldeZa (its output copied to a temp folder beside a GaldeZa.json of the tests) and the cloud stand-in
    /// </summary>
    public sealed class GaldeZaProcesses : IDisposable
    {
        /// <summary>
        /// Holds the copied relay, its config file and the mails folder; Dispose deletes the whole
        /// directory.
        /// </summary>
        public readonly string Dir = Directory.CreateTempSubdirectory("galdeza-").FullName;
        public readonly int Port;
        /// <summary>
        /// Shared by the output handlers of both processes, which run on other threads, so every
        /// access takes a lock on it.
        /// </summary>
        private readonly StringBuilder output = new StringBuilder();
        private readonly List<Process> processes = new List<Process>();

        public GaldeZaProcesses()
        {
            try
            {
                var root = AppContext.BaseDirectory;
                // Walks up from the test binaries to the folder containing Pelvatra.sln. If no
                // ancestor has it, root becomes null and Path.Combine throws, which the catch
                // below reports together with any process output.
                while (!File.Exists(Path.Combine(root, "Pelvatra.sln")))
                {
                    // BaseDirectory ends with a separator, and GetDirectoryName of "a/b/" returns
                    // "a/b"; trimming first makes each step move up one level.
                    root = Path.GetDirectoryName(root.TrimEnd('/'));
                }
                // This is the build subpath below the test project, such as bin/Debug/..., and the
                // other projects' outputs are looked up under the same subpath.
                var bin = Path.GetRelativePath(Path.Combine(root, "tests", "Pelvatra.Tests"), AppContext.BaseDirectory);

                // CloudStandIn writes its request files into Dir/mails. The sender after --refuse
                // is the one RetriesGraphErrorAsFromAddress expects to be rejected.
                Start(Path.Combine(root, "stubs", "CloudStandIn", bin, "CloudStandIn"), new Dictionary<string, string>(),
                    Path.Combine(Dir, "mails"), "--port", "0", "--refuse", "refused@contoso.com");
                // CloudStandIn prints shell-style "export" lines, and the text after each prefix
                // becomes an environment value for GaldeZa.
                var proxy = WaitFor("export HTTPS_PROXY=");
                var certificates = WaitFor("export SSL_CERT_FILE=");

                var source = Path.Combine(root, "GaldeZa", bin);
                var relay = Path.Combine(Dir, "relay");
                // The build output is copied so the GaldeZa.json written below sits beside the
                // executable without changing the build folder itself.
                foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(relay, Path.GetRelativePath(source, file))));
                    File.Copy(file, Path.Combine(relay, Path.GetRelativePath(source, file)));
                }
                // Binding to port 0 lets the operating system pick a free port. The listener is
                // then stopped so that GaldeZa can bind that same port.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                File.WriteAllText(Path.Combine(relay, "GaldeZa.json"), $$"""
                    { "Serilog": { "Using": [ "Serilog.Sinks.Console" ], "WriteTo": [ { "Name": "Console" } ] },
                      "ExoAuth": { "TenantId": "contoso.onmicrosoft.com", "ClientId": "client1", "ClientSecret": "secret1", "FromAddress": "relay@contoso.com", "FromDisplayName": "Relay" },
                      "SmtpRelay": { "Port": {{Port}}, "AllowedIPs": [ "127.0.0.1" ], "Users": [ { "Username": "app1", "Password": "pw1" } ] } }
                    """);
                // Both the upper- and lower-case proxy variables are set, and NO_PROXY is emptied
                // so that no host bypasses the proxy. SSL_CERT_FILE points GaldeZa at
                // CloudStandIn's certificate file.
                var galdeZa = Start(Path.Combine(relay, "GaldeZa"), new Dictionary<string, string>
                {
                    ["HTTPS_PROXY"] = proxy, ["https_proxy"] = proxy, ["NO_PROXY"] = "", ["no_proxy"] = "", ["SSL_CERT_FILE"] = certificates
                });
                // Tries to connect every 100 ms. The exception filter lets a SocketException
                // escape once GaldeZa has exited or 30 seconds have passed, and the outer catch
                // then reports it.
                for (var started = Stopwatch.StartNew(); ; Thread.Sleep(100))
                {
                    try
                    {
                        using var client = new TcpClient("127.0.0.1", Port);
                        break;
                    }
                    catch (SocketException) when (!galdeZa.HasExited && started.Elapsed.TotalSeconds < 30)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // A constructor that throws never hands the object to xUnit, so nothing else could
                // dispose it; the started processes and the directory are cleaned up here. The
                // captured output is added to the message so the process logs appear in the test
                // failure.
                Dispose();
                throw new Exception(ex.Message + "\n" + output, ex);
            }
        }

        /// <summary>
        /// Both streams feed the shared buffer, and WaitFor and failure messages read from it. The
        /// process is recorded right after it starts, so Dispose kills it even if a later setup
        /// step throws.
        /// </summary>
        private Process Start(string file, Dictionary<string, string> environment, params string[] arguments)
        {
            var info = new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var variable in environment)
            {
                info.Environment[variable.Key] = variable.Value;
            }
            var process = new Process { StartInfo = info };
            process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.Start();
            processes.Add(process);
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// Every 50 ms, rescans all output gathered so far for the first line starting with prefix,
        /// and returns the rest of that line. Trim also removes a trailing '\r'. After 30 seconds
        /// it throws a TimeoutException, which the constructor wraps.
        /// </summary>
        private string WaitFor(string prefix)
        {
            for (var started = Stopwatch.StartNew(); started.Elapsed.TotalSeconds < 30; Thread.Sleep(50))
            {
                lock (output)
                {
                    var line = output.ToString().Split('\n').FirstOrDefault(l => l.StartsWith(prefix));
                    if (line != null)
                    {
                        return line.Substring(prefix.Length).Trim();
                    }
                }
            }
            throw new TimeoutException("No " + prefix);
        }

        /// <summary>
        /// The user the message with this subject was posted for at sendMail, and the message
        /// </summary>
        public (string, JsonNode) Sent(string subject)
        {
            // Only files already in the folder are checked, and no waiting is done. The tests
            // therefore rely on the file having been written before their SMTP send returned.
            foreach (var file in Directory.GetFiles(Path.Combine(Dir, "mails"), "*.json"))
            {
                var message = JsonNode.Parse(File.ReadAllText(file))["Message"];
                if ((string)message?["subject"] == subject)
                {
                    // The user is the file name with its extension and first four characters
                    // removed.
                    return (Path.GetFileNameWithoutExtension(file).Substring(4), message);
                }
            }
            // A (null, null) result means no saved message has this subject;
            // RefusesClientNotInAllowedIPs relies on this.
            return (null, null);
        }

        public void Dispose()
        {
            foreach (var process in processes)
            {
                try
                {
                    // Kill(true) also ends child processes. The InvalidOperationException caught
                    // below is thrown for a process with nothing to kill.
                    process.Kill(true);
                    process.WaitForExit(5000);
                }
                catch (InvalidOperationException)
                {
                }
                process.Dispose();
            }
            try
            {
                // An IOException here is ignored, so a leftover temporary folder does not fail the
                // test run.
                Directory.Delete(Dir, true);
            }
            catch (IOException)
            {
            }
        }
    }

    public class GaldeZaTests : IClassFixture<GaldeZaProcesses>
    {
        private readonly GaldeZaProcesses run;

        public GaldeZaTests(GaldeZaProcesses run)
        {
            this.run = run;
        }

        [Fact]
        public void RelaysMailToGraphSendMail()
        {
            using var client = new SmtpClient("127.0.0.1", run.Port) { Credentials = new NetworkCredential("app1", "pw1"), Timeout = 20000 };
            using var mail = new MailMessage(new MailAddress("alice@contoso.com", "Alice Sender"), new MailAddress("bob@example.org", "Bob"));
            mail.Subject = "Quarterly report";
            mail.Body = "See the attachment";
            mail.CC.Add("carol@example.org");
            mail.Bcc.Add("dave@example.org");
            mail.Attachments.Add(new Attachment(new MemoryStream(Encoding.ASCII.GetBytes("report text")), "report.txt"));
            client.Send(mail);
            // The second sender is outside the configured domain, and the assertions below expect
            // it to be sent from the configured FromAddress and FromDisplayName.
            client.Send(new MailMessage("erin@outside.example", "bob@example.org", "Second", "From outside"));

            var (user, message) = run.Sent("Quarterly report");
            Assert.Equal("alice@contoso.com", user);
            Assert.Equal("alice@contoso.com", (string)message["from"]["emailAddress"]["address"]);
            Assert.Equal("Alice Sender", (string)message["from"]["emailAddress"]["name"]);
            Assert.Equal("Bob <bob@example.org>", string.Join(";", message["toRecipients"].AsArray().Select(r => $"{r["emailAddress"]["name"]} <{r["emailAddress"]["address"]}>")));
            Assert.Equal("carol@example.org", string.Join(";", message["ccRecipients"].AsArray().Select(r => r["emailAddress"]["address"])));
            Assert.Equal("dave@example.org", string.Join(";", message["bccRecipients"].AsArray().Select(r => r["emailAddress"]["address"])));
            // StartsWith is used so that any text added after the body still passes.
            Assert.StartsWith("See the attachment", (string)message["body"]["content"]);
            var attachment = Assert.Single(message["attachments"].AsArray());
            Assert.Equal("#microsoft.graph.fileAttachment", (string)attachment["@odata.type"]);
            Assert.Equal("report.txt", (string)attachment["name"]);
            Assert.Equal("report text", Encoding.ASCII.GetString(Convert.FromBase64String((string)attachment["contentBytes"])));

            (user, message) = run.Sent("Second");
            Assert.Equal("relay@contoso.com", user);
            Assert.Equal("relay@contoso.com", (string)message["from"]["emailAddress"]["address"]);
            Assert.Equal("Relay", (string)message["from"]["emailAddress"]["name"]);
        }

        [Fact]
        public void RefusesClientNotInAllowedIPs()
        {
            Assert.Equal(new[] { "220", "250", "235", "250", "250", "354", "550" }, Smtp("127.0.0.2", "EHLO test", Plain("pw1"),
                "MAIL FROM:<alice@contoso.com>", "RCPT TO:<bob@example.org>", "DATA", "Subject: Denied\r\n\r\nbody\r\n."));
            Assert.Null(run.Sent("Denied").Item1);
        }

        [Fact]
        public void RefusesWrongPassword()
        {
            // 535 rejects the login, and the following MAIL FROM gets 530 because the session is
            // still unauthenticated.
            Assert.Equal(new[] { "220", "250", "535", "530" }, Smtp("127.0.0.1", "EHLO test", Plain("wrong"), "MAIL FROM:<alice@contoso.com>"));
        }

        [Fact]
        public void RetriesGraphErrorAsFromAddress()
        {
            using var client = new SmtpClient("127.0.0.1", run.Port) { Credentials = new NetworkCredential("app1", "pw1"), Timeout = 20000 };
            // CloudStandIn was started with --refuse for this sender. The assertions below expect
            // a second request with the relay's own address and the same recipient and body.
            client.Send(new MailMessage("refused@contoso.com", "bob@example.org", "Refused sender", "Retry me"));

            var (user, message) = run.Sent("Refused sender");
            Assert.Equal("relay@contoso.com", user);
            Assert.Equal("relay@contoso.com", (string)message["from"]["emailAddress"]["address"]);
            Assert.Equal("bob@example.org", (string)message["toRecipients"][0]["emailAddress"]["address"]);
            Assert.StartsWith("Retry me", (string)message["body"]["content"]);
        }

        /// <summary>
        /// Builds the PLAIN mechanism's base64 of an empty authorization identity, NUL, app1, NUL
        /// and the password.
        /// </summary>
        private static string Plain(string password)
        {
            return "AUTH PLAIN " + Convert.ToBase64String(Encoding.ASCII.GetBytes("\0app1\0" + password));
        }

        /// <summary>
        /// Sends the commands from the given local address and returns the reply codes, the greeting first
        /// </summary>
        private string[] Smtp(string localAddress, params string[] commands)
        {
            // Binding the local end to the given loopback address lets a test choose the source IP
            // that the relay sees.
            using var client = new TcpClient(new IPEndPoint(IPAddress.Parse(localAddress), 0)) { ReceiveTimeout = 20000 };
            client.Connect(IPAddress.Loopback, run.Port);
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            // The leading null reads the greeting without sending anything. ToArray runs every
            // command in order while the client and stream are still open, which the lazy Select
            // alone would not do.
            return commands.Prepend(null).Select(command =>
            {
                if (command != null)
                {
                    stream.Write(Encoding.ASCII.GetBytes(command + "\r\n"));
                }
                var line = reader.ReadLine();
                // A fourth character of '-' marks a line that is not the last of a multi-line
                // reply, such as the EHLO capability lines. Only the final line's three-digit code
                // is returned.
                while (line[3] == '-')
                {
                    line = reader.ReadLine();
                }
                return line.Substring(0, 3);
            }).ToArray();
        }
    }
}
