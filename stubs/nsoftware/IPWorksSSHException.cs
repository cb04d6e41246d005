// Stands in for nsoftware IPWorks SSH's IPWorksSSHException (IPWorks SSH is not served): the error
// Sftp raises. Code is the Winsock error of a socket failure (10061: connection refused), the SSH
// disconnect reason the server or SSH.NET gave, or -1.
using System;
using Renci.SshNet.Common;
using nsoftware.IPWorks;

namespace nsoftware.IPWorksSSH
{
    public class IPWorksSSHException : Exception
    {
        public IPWorksSSHException(int code, string message, Exception inner) : base(message, inner)
        {
            Code = code;
        }

        public int Code { get; private set; }

        internal static IPWorksSSHException From(Exception e)
        {
            int code = IPWorksException.SocketCode(e);
            if (code < 0 && e is SshConnectionException ssh)
                code = (int)ssh.DisconnectReason;
            return new IPWorksSSHException(code, e.Message, e);
        }
    }
}
