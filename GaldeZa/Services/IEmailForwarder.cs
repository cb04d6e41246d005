using SmtpServer.Mail;

namespace GaldeZa.Services
{
    /// <summary>
    /// Forwards a received message to its recipients
    /// </summary>
    public interface IEmailForwarder
    {
        Task ForwardEmailAsync(IMailbox from, IEnumerable<IMailbox> to, byte[] message, CancellationToken cancellationToken);
    }
}
