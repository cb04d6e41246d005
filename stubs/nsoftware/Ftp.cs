// Stands in for nsoftware IPWorks' Ftp component (IPWorks is not served): Logon() connects and logs
// on through FluentFTP's AsyncFtpClient, waited on (FluentFTP's synchronous client drops the socket
// error a failed connect gives).
using System;
using System.Net;
using FluentFTP;

namespace nsoftware.IPWorks
{
    public enum FtpSSLStartModes { sslAutomatic, sslImplicit, sslExplicit, sslNone }

    public class Ftp
    {
        AsyncFtpClient client;

        public string RuntimeLicense { get; set; }
        public string RemoteHost { get; set; }
        public int RemotePort { get; set; } = 21;
        public string User { get; set; }
        public string Password { get; set; }
        public FtpSSLStartModes SSLStartMode { get; set; } = FtpSSLStartModes.sslNone;

        /// <summary>
        /// Connects to RemoteHost and logs on as User (anonymous when not set). sslAutomatic is
        /// explicit TLS on port 21 and implicit TLS on any other port.
        /// </summary>
        public void Logon()
        {
            AsyncFtpClient ftp = new AsyncFtpClient(RemoteHost, RemotePort);
            try
            {
                if (!string.IsNullOrEmpty(User))
                    ftp.Credentials = new NetworkCredential(User, Password);
                if (SSLStartMode == FtpSSLStartModes.sslImplicit || (SSLStartMode == FtpSSLStartModes.sslAutomatic && RemotePort != 21))
                    ftp.Config.EncryptionMode = FtpEncryptionMode.Implicit;
                else if (SSLStartMode != FtpSSLStartModes.sslNone)
                    ftp.Config.EncryptionMode = FtpEncryptionMode.Explicit;

                ftp.Connect().GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                ftp.Dispose();
                throw IPWorksException.From(e);
            }
            client = ftp;
        }
    }
}
