/*
 * Receives each message accepted by the SMTP server and decides whether to relay it. SaveAsync
 * reads the client's IP from the session properties and checks it against SmtpRelay:AllowedIPs, as
 * exact addresses or CIDR ranges. It then hands the envelope and raw bytes to the injected
 * forwarder and replies OK. IsInSubnet and CreateNetworkMask do the prefix comparison byte by
 * byte.
 */
using System.Buffers;
using System.Net;
using MimeKit;
using SmtpServer;
using SmtpServer.Mail;
using SmtpServer.Protocol;
using SmtpServer.Storage;
using SmtpServer.Authentication;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace GaldeZa.Services
{
    /// <summary>
    /// Custom message store that handles IP validation and email forwarding
    /// </summary>
    public class RelayMessageStore : MessageStore
    {
        private readonly IEmailForwarder _emailForwarder;
        private readonly IConfiguration _configuration;
        private readonly ILogger<RelayMessageStore> _logger;

        /// <summary>
        /// Initializes a new instance of the RelayMessageStore class
        /// </summary>
        public RelayMessageStore(IEmailForwarder emailForwarder, IConfiguration configuration, ILogger<RelayMessageStore> logger)
        {
            _emailForwarder = emailForwarder;
            _configuration = configuration;
            _logger = logger;
        }

        /// <summary>
        /// Saves and forwards a message if it comes from an allowed IP
        /// </summary>
        public override async Task<SmtpResponse> SaveAsync(
            ISessionContext context,
            IMessageTransaction transaction,
            ReadOnlySequence<byte> buffer,
            CancellationToken cancellationToken)
        {
            // Get the remote endpoint address
            if (!context.Properties.TryGetValue("EndpointListener:RemoteEndPoint", out var endPointObj) ||
                endPointObj is not IPEndPoint remoteEndPoint)
            {
                // The client's endpoint is expected under this property key; when it is absent or
                // not an IP endpoint, the message is refused before any other work.
                _logger.LogWarning("Could not get remote endpoint");
                return new SmtpResponse(SmtpReplyCode.SyntaxError, "Invalid endpoint");
            }

            // Check if IP is allowed
            var allowedIPs = _configuration.GetSection("SmtpRelay:AllowedIPs").Get<string[]>() ?? Array.Empty<string>();
            // The list is re-read for every message, and an empty list rejects every client. An
            // entry that fails to parse, or whose prefix overruns the mask (such as /33 on IPv4),
            // is logged and counts as no match, so the other entries still apply.
            if (!allowedIPs.Any(ip =>
            {
                try
                {
                    if (ip.Contains("/"))
                    {
                        var parts = ip.Split('/');
                        var networkAddress = IPAddress.Parse(parts[0]);
                        var prefixLength = int.Parse(parts[1]);
                        return IsInSubnet(remoteEndPoint.Address, networkAddress, prefixLength);
                    }
                    // IPAddress.Equals also compares address family, so an IPv4 entry never equals
                    // an IPv6 client address.
                    return IPAddress.Parse(ip).Equals(remoteEndPoint.Address);
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to parse IP or CIDR: {IP}", ip);
                    return false;
                }
            }))
            {
                _logger.LogInformation("Connection rejected from {RemoteIP}", remoteEndPoint.Address);
                return new SmtpResponse(SmtpReplyCode.MailboxUnavailable, "Access denied");
            }

            // Convert sequence to array for processing
            var messageBytes = buffer.ToArray();

            // Try to get subject for logging
            string subject = "Unknown";
            try
            {
                // Parsed only for the log line: a failure leaves "Unknown" and forwarding still
                // goes ahead, while "No Subject" marks a message without that header.
                using var message = MimeMessage.Load(new MemoryStream(messageBytes));
                subject = message.Subject ?? "No Subject";
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to parse message subject");
            }

            // If forwarding throws, the exception leaves SaveAsync, so the success log and the OK
            // reply happen only after the forwarder completes.
            await _emailForwarder.ForwardEmailAsync(
                transaction.From,
                transaction.To,
                messageBytes,
                cancellationToken);

            // Format sender and recipients with domain
            var fromAddress = transaction.From.Host != null ? $"{transaction.From.User}@{transaction.From.Host}" : transaction.From.User;
            var toAddresses = string.Join(", ", transaction.To.Select(x => x.Host != null ? $"{x.User}@{x.Host}" : x.User));

            _logger.LogInformation("Sent message successfully: {0} ({1} => {2})",
                                  subject,
                                  fromAddress,
                                  toAddresses);

            return SmtpResponse.Ok;
        }

        /// <summary>
        /// Checks if an IP address is within a subnet
        /// </summary>
        private bool IsInSubnet(IPAddress address, IPAddress networkAddress, int prefixLength)
        {
            var addressBytes = address.GetAddressBytes();
            var networkBytes = networkAddress.GetAddressBytes();

            // IPv4 addresses have 4 bytes and IPv6 addresses 16, so a range of one family never
            // contains an address of the other.
            if (addressBytes.Length != networkBytes.Length)
            {
                return false;
            }

            var mask = CreateNetworkMask(prefixLength, networkBytes.Length);

            for (var i = 0; i < networkBytes.Length; i++)
            {
                if ((addressBytes[i] & mask[i]) != (networkBytes[i] & mask[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates a network mask from a prefix length
        /// </summary>
        private byte[] CreateNetworkMask(int prefixLength, int length)
        {
            var mask = new byte[length];
            for (var i = 0; i < prefixLength / 8; i++)
            {
                mask[i] = 0xFF;
            }
            if (prefixLength % 8 != 0)
            {
                // For prefix 20, bytes 0 and 1 are FF and byte 2 is FF shifted left by 4 and
                // truncated to F0. Prefix 0 leaves an all-zero mask that matches any address of
                // the family.
                mask[prefixLength / 8] = (byte)(0xFF << (8 - (prefixLength % 8)));
            }
            return mask;
        }
    }
}
