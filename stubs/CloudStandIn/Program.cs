// Stands in for the Microsoft cloud that GaldeZa sends through: login.microsoftonline.com (instance
// discovery, client-credentials token) and graph.microsoft.com (POST /v1.0/users/{id}/sendMail);
// and for the vendor's file transfer that TorlaTix /send uploads to: send2.vendor.example
// (POST /api/login2, POST /api/sendfile, GET /api/sendfile/progress).
// A loopback HTTPS proxy: it answers CONNECT for the hosts in `hosts` by terminating TLS itself with a
// certificate from a CA made for the run, and connects nowhere. Each sendMail body is kept as
// <folder>/NNN-<sender>.json; senders given to --refuse get a 403 ODataError. Each uploaded file
// whose X-CRC32 matches is kept as <folder>/NNN-<file name>.
// Usage: CloudStandIn <folder> [--port N (8888; 0 = any)] [--refuse sender,...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStandIn
{
    /// <summary>
    /// Proxies HTTPS on loopback for the hosts in the table. Serve accepts only a CONNECT to one of
    /// those hosts, answers 200, and terminates TLS with a certificate signed by the run's CA,
    /// which is also written to ca-bundle.pem. It then reads request heads and bodies sized by
    /// Content-Length on the same connection, passes each Request to that host's handler and writes
    /// back the handler's status and JSON. Login issues one token for the whole run, and Graph
    /// demands it. Vendor's login2 issues a token per session and keeps it in uploads; progress and
    /// sendfile look that token up, and sendfile marks it Completed. Kept mail bodies and uploads
    /// share the sent counter for their NNN prefix.
    /// </summary>
    internal class Request
    {
        public string Method;
        public string Path;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body;
    }

    internal class Program
    {
        // The hosts the proxy terminates TLS for, and the handler of each: (status, JSON body)
        private static readonly Dictionary<string, Func<Request, (int, string)>> hosts = new Dictionary<string, Func<Request, (int, string)>>
        {
            ["login.microsoftonline.com"] = Login,
            ["graph.microsoft.com"] = Graph,
            ["send2.vendor.example"] = Vendor,
        };

        private static readonly string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        // Each token login2 gave, with the state of its last upload
        private static readonly Dictionary<string, string> uploads = new Dictionary<string, string>();
        private static readonly HashSet<string> refused = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static string folder;
        private static int sent;

        private static async Task Main(string[] args)
        {
            folder = Directory.CreateDirectory(args[0]).FullName;
            int port = 8888;
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--refuse") refused.UnionWith(args[i + 1].Split(','));
            }

            // A CA for this run, and a server certificate for all hosts signed by it
            using var caKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var caRequest = new CertificateRequest("CN=CloudStandIn CA", caKey, HashAlgorithmName.SHA256);
            caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            caRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
            var now = DateTimeOffset.UtcNow;
            using var ca = caRequest.CreateSelfSigned(now.AddDays(-1), now.AddDays(30));
            var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=CloudStandIn", key, HashAlgorithmName.SHA256);
            var names = new SubjectAlternativeNameBuilder();
            foreach (var host in hosts.Keys) names.AddDnsName(host);
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            var certificate = request.Create(ca, now.AddDays(-1), now.AddDays(29), new byte[] { 1 }).CopyWithPrivateKey(key);

            var bundle = Path.Combine(folder, "ca-bundle.pem");
            var system = "/etc/ssl/certs/ca-certificates.crt";
            File.WriteAllText(bundle, ca.ExportCertificatePem() + "\n" + (File.Exists(system) ? File.ReadAllText(system) : ""));

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"CloudStandIn for {string.Join(", ", hosts.Keys)}; sendMail bodies and uploaded files go to {folder}");
            Console.WriteLine($"export HTTPS_PROXY=http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}");
            Console.WriteLine($"export SSL_CERT_FILE={bundle}");
            while (true)
            {
                _ = Serve(await listener.AcceptTcpClientAsync(), certificate);
            }
        }

        private static async Task Serve(TcpClient client, X509Certificate2 certificate)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var connect = (await ReadHead(stream))?[0].Split(' ');
                    var host = connect?[1].Split(':')[0];
                    if (connect?[0] != "CONNECT" || !hosts.TryGetValue(host, out var handler))
                    {
                        Console.WriteLine($"refused: {string.Join(" ", connect ?? new string[0])}");
                        await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\n\r\n"));
                        return;
                    }
                    await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));

                    using var ssl = new SslStream(stream);
                    await ssl.AuthenticateAsServerAsync(certificate);
                    List<string> head;
                    while ((head = await ReadHead(ssl)) != null)
                    {
                        var request = new Request { Method = head[0].Split(' ')[0], Path = head[0].Split(' ')[1] };
                        foreach (var line in head.Skip(1))
                        {
                            request.Headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
                        }
                        request.Body = new byte[int.Parse(request.Headers.GetValueOrDefault("Content-Length", "0"))];
                        await ssl.ReadExactlyAsync(request.Body);

                        var (status, json) = handler(request);
                        Console.WriteLine($"{host} {request.Method} {request.Path} -> {status}");
                        var body = Encoding.UTF8.GetBytes(json);
                        await ssl.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {status} {(HttpStatusCode)status}\r\nContent-Type: application/json\r\nContent-Length: {body.Length}\r\n\r\n"));
                        await ssl.WriteAsync(body);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"connection failed: {ex.Message}");
                }
            }
        }

        /// Reads a request line and headers; null at the end of the stream
        private static async Task<List<string>> ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            var one = new byte[1];
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                if (await stream.ReadAsync(one) == 0) return null;
                head.Append((char)one[0]);
            }
            return head.ToString().Split("\r\n", StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private static (int, string) Login(Request request)
        {
            if (request.Method == "GET" && request.Path.StartsWith("/common/discovery/instance"))
            {
                return (200, "{\"tenant_discovery_endpoint\":\"https://login.microsoftonline.com/common/v2.0/.well-known/openid-configuration\",\"api-version\":\"1.1\","
                    + "\"metadata\":[{\"preferred_network\":\"login.microsoftonline.com\",\"preferred_cache\":\"login.windows.net\",\"aliases\":[\"login.microsoftonline.com\",\"login.windows.net\",\"login.microsoft.com\"]}]}");
            }
            // Any client_credentials request gets the token here, whatever client id, secret or
            // tenant it carries, whereas the Microsoft identity platform rejects unknown clients
            // and wrong secrets.
            if (request.Method == "POST" && request.Path.EndsWith("/oauth2/v2.0/token") && Encoding.UTF8.GetString(request.Body).Contains("grant_type=client_credentials"))
            {
                // The token is one random hex string shared by every caller for the whole run,
                // where the real service issues a signed JWT to each client.
                return (200, $"{{\"token_type\":\"Bearer\",\"expires_in\":3599,\"ext_expires_in\":3599,\"access_token\":\"{token}\"}}");
            }
            return (400, "{\"error\":\"invalid_request\"}");
        }

        private static (int, string) Graph(Request request)
        {
            var match = Regex.Match(request.Path, "^/v1.0/users/([^/?]+)/sendMail$", RegexOptions.IgnoreCase);
            if (request.Method != "POST" || !match.Success)
            {
                return (404, ODataError("ResourceNotFound", "Resource not found."));
            }
            // Only an exact match of that string passes. Microsoft Graph also checks the token's
            // signature, audience and expiry, and sendMail there needs the Mail.Send permission,
            // which is never asked for here.
            if (request.Headers.GetValueOrDefault("Authorization") != "Bearer " + token)
            {
                return (401, ODataError("InvalidAuthenticationToken", "Access token is empty or invalid."));
            }
            var sender = Uri.UnescapeDataString(match.Groups[1].Value);
            if (refused.Contains(sender))
            {
                return (403, ODataError("ErrorAccessDenied", "Access is denied. Check credentials and try again."));
            }
            File.WriteAllBytes(Path.Combine(folder, $"{Interlocked.Increment(ref sent):D3}-{sender}.json"), request.Body);
            return (202, "");
        }

        private static (int, string) Vendor(Request request)
        {
            if (request.Method == "POST" && request.Path == "/api/login2")
            {
                var login = JsonNode.Parse(request.Body);
                if (string.IsNullOrEmpty((string)login?["From"]) || string.IsNullOrEmpty((string)login?["To"]))
                {
                    return (400, "{\"error\":\"From and To are required\"}");
                }
                var issued = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                lock (uploads) uploads[issued] = "Initiated";
                return (200, $"{{\"token\":\"{issued}\"}}");
            }

            // The token comes as the whole Authorization header
            var key = request.Headers.GetValueOrDefault("Authorization", "");
            string state;
            lock (uploads)
            {
                if (!uploads.TryGetValue(key, out state))
                {
                    return (401, "{\"error\":\"Invalid token\"}");
                }
            }
            if (request.Method == "GET" && request.Path == "/api/sendfile/progress")
            {
                return (200, state == "Initiated" ? "{\"status\":\"Initiated\"}" : "{\"status\":\"Completed\",\"progress\":100}");
            }
            if (request.Method == "POST" && request.Path.StartsWith("/api/sendfile?email="))
            {
                var (name, bytes) = FormFile(request, "file");
                if (bytes == null || Crc32(bytes).ToString("X8") != request.Headers.GetValueOrDefault("X-CRC32"))
                {
                    return (400, "{\"error\":\"No file, or its CRC32 does not match\"}");
                }
                var id = Interlocked.Increment(ref sent);
                File.WriteAllBytes(Path.Combine(folder, $"{id:D3}-{Path.GetFileName(name)}"), bytes);
                lock (uploads) uploads[key] = "Completed";
                return (200, $"https://send2.vendor.example/download/{id:D3}");
            }
            return (404, "{\"error\":\"Not found\"}");
        }

        /// The file name and content of the multipart/form-data part with this name; (null, null) without one
        private static (string, byte[]) FormFile(Request request, string name)
        {
            var boundary = Encoding.ASCII.GetBytes("\r\n--" + Regex.Match(request.Headers.GetValueOrDefault("Content-Type", ""), "boundary=\"?([^\";]+)").Groups[1].Value);
            var body = Encoding.ASCII.GetBytes("\r\n").Concat(request.Body).ToArray();
            for (int start = 0, length; (length = body.AsSpan(start + boundary.Length).IndexOf(boundary)) >= 0; start += boundary.Length + length)
            {
                // A part is "\r\n", its headers, "\r\n\r\n" and its content
                var part = body.AsSpan(start + boundary.Length, length);
                var split = part.IndexOf("\r\n\r\n"u8);
                var headers = split < 0 ? "" : Encoding.UTF8.GetString(part.Slice(0, split));
                if (Regex.IsMatch(headers, $"; name=\"?{name}\"?(;|\r|$)"))
                {
                    return (Regex.Match(headers, "filename=\"?([^\";\r]+)").Groups[1].Value, part.Slice(split + 4).ToArray());
                }
            }
            return (null, null);
        }

        private static uint Crc32(byte[] bytes)
        {
            var crc = uint.MaxValue;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }

        private static string ODataError(string code, string message)
        {
            return $"{{\"error\":{{\"code\":\"{code}\",\"message\":\"{message}\"}}}}";
        }
    }
}
