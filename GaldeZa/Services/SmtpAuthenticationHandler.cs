/*
 * Checks SMTP AUTH credentials against the SmtpRelay:Users list, re-read from configuration on
 * each attempt, and logs every attempt with its outcome. The three-argument overload calls the
 * four-argument one with CancellationToken.None, so both give the same answer.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Protocol;
using System.Threading;
using System.Threading.Tasks;

namespace GaldeZa.Services
{
    /// <summary>
    /// Custom SMTP authentication handler that implements the SmtpServer's IUserAuthenticator interface
    /// </summary>
    public class SmtpAuthenticationHandler : IUserAuthenticator
    {
        private readonly IConfiguration _configuration;
        private readonly ILogger<SmtpAuthenticationHandler> _logger;

        /// <summary>
        /// Initializes a new instance of the SmtpAuthenticationHandler class
        /// </summary>
        public SmtpAuthenticationHandler(IConfiguration configuration, ILogger<SmtpAuthenticationHandler> logger)
        {
            _configuration = configuration;
            _logger = logger;
        }

        /// <summary>
        /// Authenticates a user using credentials from configuration
        /// </summary>
        public Task<bool> AuthenticateAsync(ISessionContext context, string user, string password, CancellationToken token)
        {
            _logger.LogInformation("Authentication attempt for user: {User}", user);

            var users = _configuration.GetSection("SmtpRelay:Users").Get<List<SmtpUser>>() ?? new List<SmtpUser>();
            _logger.LogInformation("Found {Count} configured users: {Users}", users.Count, string.Join(", ", users.Select(u => u.Username)));

            // The username must match ignoring case and the password exactly: a configured Relay
            // with secret accepts relay with secret but not Relay with SECRET. Duplicate entries
            // need only one match, and an empty list rejects everyone.
            var result = users.Any(u =>
                string.Equals(u.Username, user, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(u.Password, password, StringComparison.Ordinal));

            _logger.LogInformation("Authentication {Result} for user: {User}", result ? "succeeded" : "failed", user);

            if (!result)
            {
                // Only the configured usernames are listed, never their passwords.
                _logger.LogWarning("Authentication failed - User: {User}, Available users: {Users}",
                    user,
                    string.Join(", ", users.Select(u => u.Username)));
            }

            // The check runs synchronously and returns an already completed task.
            return Task.FromResult(result);
        }

        /// <summary>
        /// Authenticates a user using credentials from configuration without a cancellation token
        /// </summary>
        public Task<bool> AuthenticateAsync(ISessionContext context, string user, string password)
        {
            return AuthenticateAsync(context, user, password, CancellationToken.None);
        }
    }
}
