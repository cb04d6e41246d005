/*
 * Sends one request at a time to the Mother Generator over TLS and keeps the last reply. A caller
 * constructs the client, calls ConnectSSL once and then SendReqData for each request. After
 * eventDone is set, the caller reads status and data. One SslStream serves every request until
 * Dispose.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;
using Newtonsoft.Json;
using PelvatraCommon;

namespace PelvatraEngineCache
{
    /// <summary>
    /// Sent as the member's name, not its number, so renaming a member changes what the Mother
    /// receives.
    /// </summary>
    public enum SSLServerRequest
    {
        LogUserEvent,
        getDaughterClusters,
        CheckOmegaMotor,
        CheckOmegaEngine,
        OmegaDaughterClusterList,
        AlertMechanismEngineList,
        DELETE_ENGINE
    }

    /// <summary>
    /// Data of DELETE_ENGINE: the engine that leaves the Mother Generator.
    /// </summary>
    public class OmegaDeleteEngineInfo
    {
        public string engine { get; set; }
        public bool is_SECONDARY_GENERATOR { get; set; }
    }

    /// <summary>
    /// An engine of the Mother's list (AlertMechanismEngineList).
    /// </summary>
    public class ClusterEngineInfo
    {
        public string name { get; set; }
        public string cluster { get; set; }
    }

    public enum SSLClientStatus
    {
        Success,
        Error
    }

    /// <summary>
    /// Client of the Mother Generator's SSL port. One request per line as JSON
    /// {"request":..,"data":..}; the reply line {"status":..,"data":..} fills status and data and
    /// sets eventDone. The Mother presents the product's own certificate, which is accepted as
    /// it is.
    /// </summary>
    public class MyIpport : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private TcpClient client;
        private SslStream stream;

        public ManualResetEvent eventDone { get; private set; }
        public SSLClientStatus status { get; private set; }
        public string data { get; private set; }

        public MyIpport()
        {
            eventDone = new ManualResetEvent(false);
            // Error until a reply says otherwise, so status reads Error before any request.
            status = SSLClientStatus.Error;
        }

        public void ConnectSSL(string host, int port)
        {
            // Both timeouts are 30 seconds. A read or write that outlasts them fails inside
            // SendReqData and is reported as Error.
            client = new TcpClient { ReceiveTimeout = 30000, SendTimeout = 30000 };
            client.Connect(host, port);

            stream = new SslStream(client.GetStream(), false, (sender, certificate, chain, errors) => true);
            stream.AuthenticateAsClient(host);
        }

        public void SendReqData(SSLServerRequest request, string reqData)
        {
            // Cleared first so a waiter cannot mistake the previous request's completion for this
            // one.
            eventDone.Reset();
            try
            {
                string line = JsonConvert.SerializeObject(new { request = request.ToString(), data = reqData });
                // Default Newtonsoft output has no line breaks, so the appended newline alone ends
                // the request, e.g. {"request":"CheckOmegaEngine","data":null}.
                byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();

                // Reads exactly one reply line. The last argument leaves the SSL stream open
                // should the reader be disposed.
                StreamReader reader = new StreamReader(stream, Encoding.UTF8, false, 4096, true);
                string reply = reader.ReadLine();
                if (reply == null)
                    throw new IOException("Mother Generator closed the connection");

                // A reply of the JSON literal null gives no object. The exception that follows
                // lands in the catch as Error.
                SSLReply result = JsonConvert.DeserializeObject<SSLReply>(reply);
                status = result.status;
                data = result.data;
            }
            catch (Exception ex)
            {
                log.DebugFormat("SSL request {0} failed: {1}", request, ex.ExceptionSimpleToString());
                status = SSLClientStatus.Error;
                // The exception text replaces data, so callers see why the request failed.
                data = ex.ExceptionSimpleToString();
            }
            finally
            {
                // Set on success and failure alike, so a waiter is always released.
                eventDone.Set();
            }
        }

        public void Dispose()
        {
            stream?.Dispose();
            client?.Dispose();
            eventDone.Dispose();
        }

        private class SSLReply
        {
            public SSLClientStatus status { get; set; }
            public string data { get; set; }
        }
    }
}
