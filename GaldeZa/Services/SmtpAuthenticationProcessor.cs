using Microsoft.Extensions.Logging;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Protocol;
using System.Threading;
using System.Threading.Tasks;

namespace GaldeZa.Services
{
    /// <summary>
    /// Processes SMTP authentication requests
    /// </summary>
    public class SmtpAuthenticationProcessor : IUserAuthenticator
    {
        /// <summary>
        /// The wrapped authenticator makes the decision; this class only adds a log entry in front
        /// of it.
        /// </summary>
        private readonly IUserAuthenticator _authenticator;
        private readonly ILogger<SmtpAuthenticationProcessor> _logger;

        /// <summary>
        /// Initializes a new instance of the SmtpAuthenticationProcessor class
        /// </summary>
        public SmtpAuthenticationProcessor(IUserAuthenticator authenticator, ILogger<SmtpAuthenticationProcessor> logger)
        {
            _authenticator = authenticator;
            _logger = logger;
        }

        /// <summary>
        /// Authenticates a user using the configured authenticator
        /// </summary>
        public async Task<bool> AuthenticateAsync(ISessionContext context, string user, string password, CancellationToken token)
        {
            _logger.LogInformation("Processing authentication for user: {User}", user);
            // The result and any exception from the wrapped authenticator pass through unchanged.
            return await _authenticator.AuthenticateAsync(context, user, password, token);
        }

        /// <summary>
        /// Authenticates a user using the configured authenticator without a cancellation token
        /// </summary>
        public Task<bool> AuthenticateAsync(ISessionContext context, string user, string password)
        {
            // Same check with no way to cancel it.
            return AuthenticateAsync(context, user, password, CancellationToken.None);
        }
    }
}
