/*
 * Runs an SMTP listener as a hosted background service. ExecuteAsync reads the port, server name
 * and user list from configuration and builds the server options. It then registers a message
 * store that passes received mail to IEmailForwarder and an authentication handler over
 * IUserAuthenticator. The server runs until the host's stopping token is cancelled.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.ComponentModel;

namespace GaldeZa.Services
{
    /// <summary>
    /// Hosted service that runs the SMTP server until the host stops
    /// </summary>
    public class SmtpServerService : BackgroundService
    {
        private readonly IConfiguration _configuration;
        private readonly IEmailForwarder _emailForwarder;
        private readonly IUserAuthenticator _userAuthenticator;
        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger<SmtpServerService> _logger;

        /// <summary>
        /// Initializes a new instance of the SmtpServerService class
        /// </summary>
        public SmtpServerService(IConfiguration configuration, IEmailForwarder emailForwarder, IUserAuthenticator userAuthenticator, ILoggerFactory loggerFactory)
        {
            _configuration = configuration;
            _emailForwarder = emailForwarder;
            _userAuthenticator = userAuthenticator;
            _loggerFactory = loggerFactory;
            _logger = loggerFactory.CreateLogger<SmtpServerService>();
        }

        /// <summary>
        /// Listens on SmtpRelay:Port (25 if not set); authentication is required when SmtpRelay:Users has users
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // A missing ServerName falls back to localhost. A missing Users section becomes an
            // empty list, which leaves authentication off.
            var port = _configuration.GetValue("SmtpRelay:Port", 25);
            var serverName = _configuration["SmtpRelay:ServerName"] ?? "localhost";
            var users = _configuration.GetSection("SmtpRelay:Users").Get<List<SmtpUser>>() ?? new List<SmtpUser>();

            // The endpoint is opened without TLS from the start, through the false passed to Port.
            // AllowUnsecureAuthentication lets clients authenticate over that plain connection.
            var options = new SmtpServerOptionsBuilder()
                .ServerName(serverName)
                .Endpoint(builder => builder
                    .Port(port, false)
                    .AuthenticationRequired(users.Any())
                    .AllowUnsecureAuthentication(true))
                .Build();

            // This is the SMTP library's own component container, not the host's dependency
            // injection, so the store and the authenticator are built here by hand, each with its
            // own logger.
            var serviceProvider = new ServiceProvider();
            serviceProvider.Add(new RelayMessageStore(_emailForwarder, _configuration, _loggerFactory.CreateLogger<RelayMessageStore>()));
            serviceProvider.Add(new SmtpAuthenticationProcessor(_userAuthenticator, _loggerFactory.CreateLogger<SmtpAuthenticationProcessor>()));

            _logger.LogInformation("SMTP server {ServerName} listening on port {Port}", serverName, port);
            // Awaiting StartAsync keeps ExecuteAsync running for the server's lifetime, and
            // cancelling stoppingToken ends it.
            await new SmtpServer.SmtpServer(options, serviceProvider).StartAsync(stoppingToken);
        }
    }
}
