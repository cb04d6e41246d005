// Stands in for nsoftware IPWorks' IPWorksException (IPWorks is not served): the error Imap and Ftp
// raise. Code is the Winsock error of a socket failure (10061: connection refused), the reply code of
// an FTP server, or -1.
using System;
using System.Net.Sockets;
using FluentFTP.Exceptions;

namespace nsoftware.IPWorks
{
    public class IPWorksException : Exception
    {
        public IPWorksException(int code, string message, Exception inner) : base(message, inner)
        {
            Code = code;
        }

        public int Code { get; private set; }

        internal static IPWorksException From(Exception e)
        {
            int code = SocketCode(e);
            if (code < 0 && e is FtpCommandException ftp && !int.TryParse(ftp.CompletionCode, out code))
                code = -1;
            return new IPWorksException(code, e.Message, e);
        }

        internal static int SocketCode(Exception e)
        {
            for (; e != null; e = e.InnerException)
            {
                if (e is SocketException socket)
                    return (int)socket.SocketErrorCode;
            }
            return -1;
        }
    }
}
