// Stands in for nsoftware IPWorks' Imap component (IPWorks is not served): Connect() opens the
// connection and logs on through MailKit's ImapClient.
using System;
using System.Net;
using MailKit.Net.Imap;
using MailKit.Security;

namespace nsoftware.IPWorks
{
    public enum ImapAuthMechanisms { amUserPassword, amNTLM, amKerberos }

    public enum ImapSSLStartModes { sslAutomatic, sslImplicit, sslExplicit, sslNone }

    public class Imap
    {
        ImapClient client;

        public string RuntimeLicense { get; set; }
        public string MailServer { get; set; }
        public int MailPort { get; set; } = 143;
        public string User { get; set; }
        public string Password { get; set; }
        public ImapAuthMechanisms AuthMechanism { get; set; } = ImapAuthMechanisms.amUserPassword;
        public ImapSSLStartModes SSLStartMode { get; set; } = ImapSSLStartModes.sslNone;

        /// <summary>
        /// Connects to MailServer and, when User is set, logs on with the AuthMechanism.
        /// sslAutomatic is explicit TLS on port 143 and implicit TLS on any other port.
        /// </summary>
        public void Connect()
        {
            ImapClient imap = new ImapClient();
            try
            {
                SecureSocketOptions ssl = SecureSocketOptions.None;
                if (SSLStartMode == ImapSSLStartModes.sslImplicit || (SSLStartMode == ImapSSLStartModes.sslAutomatic && MailPort != 143))
                    ssl = SecureSocketOptions.SslOnConnect;
                else if (SSLStartMode != ImapSSLStartModes.sslNone)
                    ssl = SecureSocketOptions.StartTls;

                imap.Connect(MailServer, MailPort, ssl);
                if (!string.IsNullOrEmpty(User))
                {
                    NetworkCredential credential = new NetworkCredential(User, Password);
                    if (AuthMechanism == ImapAuthMechanisms.amNTLM)
                        imap.Authenticate(new SaslMechanismNtlm(credential));
                    else if (AuthMechanism == ImapAuthMechanisms.amKerberos)
                        imap.Authenticate(new SaslMechanismGssapi(credential));
                    else
                    {
                        // the IMAP LOGIN command, not a SASL mechanism
                        imap.AuthenticationMechanisms.Clear();
                        imap.Authenticate(credential);
                    }
                }
            }
            catch (Exception e)
            {
                imap.Dispose();
                throw IPWorksException.From(e);
            }
            client = imap;
        }
    }
}
