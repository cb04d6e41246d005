/*
 * Turns a raw message received by the relay into a Microsoft Graph message and sends it through a
 * mailbox in Exchange Online, using a client-secret credential built once in the constructor.
 * ForwardEmailAsync parses the bytes with MimeKit, maps headers and envelope to recipients,
 * collects attachments and content-id inline parts, picks an HTML or text body, then posts
 * sendMail. The sender is the envelope sender when it shares the configured default address's
 * domain, otherwise the default address. A Graph error while sending as the original sender
 * triggers one retry as the default.
 */
using Azure.Identity;
using Microsoft.Extensions.Configuration;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Users.Item.SendMail;
using SmtpServer.Mail;
using Microsoft.Extensions.Logging;
using MimeKit;

namespace GaldeZa.Services
{
    /// <summary>
    /// Handles email forwarding to Exchange Online using Microsoft Graph API
    /// </summary>
    public class ExoEmailForwarder : IEmailForwarder
    {
        private readonly GraphServiceClient _graphClient;
        private readonly string _defaultFromAddress;
        /// <summary>
        /// Compared against each envelope sender to decide which mailbox the message is sent as.
        /// </summary>
        private readonly string _domain; // Store the domain for comparison
        private readonly string _fromDisplayName; // Display name for the sender
        private readonly ILogger<ExoEmailForwarder> _logger;

        /// <summary>
        /// Initializes a new instance of the ExoEmailForwarder class
        /// </summary>
        public ExoEmailForwarder(IConfiguration configuration, ILogger<ExoEmailForwarder> logger)
        {
            var clientId = configuration["ExoAuth:ClientId"];
            var clientSecret = configuration["ExoAuth:ClientSecret"];
            var tenantId = configuration["ExoAuth:TenantId"];
            _defaultFromAddress = configuration["ExoAuth:FromAddress"];
            // Last() takes the text after the final '@', so user@host gives host; an address
            // without '@' yields the whole string, and a missing FromAddress throws here because
            // Split is called on null.
            _domain = _defaultFromAddress.Split('@').Last(); // Extract domain from default address
            _fromDisplayName = configuration["ExoAuth:FromDisplayName"] ?? "SMTP Relay"; // Default if not configured

            // Azure.Identity credentials fetch tokens lazily, so wrong tenant, client or secret
            // values surface on the first send, not at construction.
            var credential = new ClientSecretCredential(tenantId, clientId, clientSecret);

            _graphClient = new GraphServiceClient(credential);
            _logger = logger;
        }

        /// <summary>
        /// Forwards an email to Exchange Online
        /// </summary>
        public async Task ForwardEmailAsync(IMailbox from, IEnumerable<IMailbox> to, byte[] message, CancellationToken cancellationToken)
        {
            // A malformed message throws here, before anything is sent; the exception leaves the
            // method unwrapped because it is outside the try below.
            var mimeMessage = MimeMessage.Load(new MemoryStream(message));

            // Smart sender handling:
            // 1. Check original sender's domain (include display name for logging)
            var originalSender = from.AsAddress();
            bool useOriginalSender = originalSender.EndsWith($"@{_domain}", StringComparison.OrdinalIgnoreCase);
            var senderAddress = useOriginalSender ? originalSender : _defaultFromAddress;

            // To and Cc come from the headers, with display names; non-mailbox entries fall back
            // to their ToString text. Bcc holds the envelope recipients absent from both headers,
            // compared ignoring case: envelope a, b, c with header To a and Cc b gives Bcc c only.
            // When sending as the original sender, the From name is taken from the header From
            // mailbox matching the envelope address, and is null if none matches.
            var email = new Microsoft.Graph.Models.Message
            {
                Subject = mimeMessage.Subject ?? "Forwarded Email",
                ToRecipients = mimeMessage.To.Select(t => new Microsoft.Graph.Models.Recipient
                {
                    EmailAddress = new Microsoft.Graph.Models.EmailAddress
                    {
                        Address = (t as MailboxAddress)?.Address ?? t.ToString(),
                        Name = (t as MailboxAddress)?.Name  // Include display name from MIME message
                    }
                }).ToList(),
                CcRecipients = mimeMessage.Cc.Select(c => new Microsoft.Graph.Models.Recipient
                {
                    EmailAddress = new Microsoft.Graph.Models.EmailAddress
                    {
                        Address = (c as MailboxAddress)?.Address ?? c.ToString(),
                        Name = (c as MailboxAddress)?.Name  // Include display name from MIME message
                    }
                }).ToList(),
                BccRecipients = to.Where(x => !mimeMessage.To.Any(t => ((t as MailboxAddress)?.Address ?? t.ToString()).Equals(x.AsAddress(), StringComparison.OrdinalIgnoreCase)) &&
                                           !mimeMessage.Cc.Any(c => ((c as MailboxAddress)?.Address ?? c.ToString()).Equals(x.AsAddress(), StringComparison.OrdinalIgnoreCase)))
                    .Select(b => new Microsoft.Graph.Models.Recipient
                    {
                        EmailAddress = new Microsoft.Graph.Models.EmailAddress
                        {
                            Address = b.AsAddress()
                            // No display name for BCC recipients
                        }
                    }).ToList(),
                From = new Microsoft.Graph.Models.Recipient
                {
                    EmailAddress = new Microsoft.Graph.Models.EmailAddress
                    {
                        Address = senderAddress,
                        Name = useOriginalSender ? mimeMessage.From.Mailboxes.FirstOrDefault(m => m.Address.Equals(originalSender, StringComparison.OrdinalIgnoreCase))?.Name : _fromDisplayName
                    }
                }
            };

            // Filled by both loops below. Its running count also numbers unnamed parts, so an
            // unnamed third entry is named attachment3 or inline3.
            var attachments = new List<Microsoft.Graph.Models.Attachment>();
            var processedContentIds = new HashSet<string>();

            // Handle MIME message attachments (embedded emails, etc.)
            foreach (var attachment in mimeMessage.Attachments)
            {
                // Declared inside the loop body, so each attachment gets a fresh stream that is
                // disposed at the end of its iteration.
                using var stream = new MemoryStream();

                // Handle MessagePart (embedded emails)
                if (attachment is MessagePart messagePart)
                {
                    _logger.LogDebug("Processing email attachment: {filename}", messagePart.ContentDisposition?.FileName);
                    // An attached email is serialized whole, headers included, and sent as
                    // message/rfc822 rather than decoded.
                    messagePart.Message.WriteTo(stream);

                    attachments.Add(new Microsoft.Graph.Models.FileAttachment
                    {
                        ContentBytes = stream.ToArray(),
                        ContentType = "message/rfc822",
                        Name = messagePart.ContentDisposition?.FileName ?? "attached-email.eml",
                        IsInline = false
                    });
                    continue;
                }

                // Handle MimePart (regular attachments and inline images)
                if (attachment is MimePart part)
                {
                    _logger.LogDebug("Processing attachment: Type={type}, Name={name}, ContentId={cid}, IsInline={isInline}, ContentDisposition={disposition}",
                        part.ContentType.MimeType,
                        part.FileName,
                        part.ContentId,
                        !string.IsNullOrEmpty(part.ContentId),
                        part.ContentDisposition?.Disposition);

                    // DecodeToAsync strips the transfer encoding, such as base64, so ContentBytes
                    // holds the file's real bytes.
                    await part.Content.DecodeToAsync(stream);

                    // Improved inline image detection
                    var isInline = !string.IsNullOrEmpty(part.ContentId);

                    // Track content IDs to avoid duplicates when we also check BodyParts
                    if (!string.IsNullOrEmpty(part.ContentId))
                    {
                        processedContentIds.Add(part.ContentId);
                    }

                    // A part counts as inline purely because it has a Content-Id, whatever its
                    // Content-Disposition says.
                    attachments.Add(new Microsoft.Graph.Models.FileAttachment
                    {
                        ContentBytes = stream.ToArray(),
                        ContentType = part.ContentType.MimeType,
                        Name = part.FileName ?? $"attachment{attachments.Count + 1}",
                        ContentId = part.ContentId,
                        IsInline = isInline
                    });
                }
            }

            // Also check BodyParts for inline images that might not be in Attachments
            foreach (var bodyPart in mimeMessage.BodyParts.OfType<MimePart>())
            {
                // Skip if we've already processed this content ID
                if (!string.IsNullOrEmpty(bodyPart.ContentId) && processedContentIds.Contains(bodyPart.ContentId))
                {
                    continue;
                }

                // Skip text parts and handle only image/media parts
                if (bodyPart.ContentType.MediaType == "text")
                {
                    continue;
                }

                // Only process if it has a ContentId (likely inline image)
                if (!string.IsNullOrEmpty(bodyPart.ContentId))
                {
                    // Only non-text parts that have a Content-Id not already taken by the first
                    // loop reach here, such as an image referenced from the HTML that the
                    // Attachments enumeration did not return.
                    using var stream = new MemoryStream();
                    await bodyPart.Content.DecodeToAsync(stream);

                    _logger.LogDebug("Processing inline body part: Type={type}, Name={name}, ContentId={cid}",
                        bodyPart.ContentType.MimeType,
                        bodyPart.FileName,
                        bodyPart.ContentId);

                    attachments.Add(new Microsoft.Graph.Models.FileAttachment
                    {
                        ContentBytes = stream.ToArray(),
                        ContentType = bodyPart.ContentType.MimeType,
                        Name = bodyPart.FileName ?? $"inline{attachments.Count + 1}",
                        ContentId = bodyPart.ContentId,
                        IsInline = true // Force inline since it has a ContentId
                    });
                }
            }

            // Process HTML body and handle inline images
            if (mimeMessage.HtmlBody != null)
            {
                var html = mimeMessage.HtmlBody;
                _logger.LogDebug("Original HTML body: {html}", html);

                foreach (var attachment in attachments.OfType<Microsoft.Graph.Models.FileAttachment>()
                    .Where(a => a.IsInline == true))
                {
                    _logger.LogDebug("Processing inline attachment: ContentId={cid}", attachment.ContentId);
                    // The HTML already contains the correct cid: references from MimeKit
                    // Microsoft Graph API will match these with the attachment content IDs
                    html = html.Replace(
                        $"src=\"cid:{attachment.ContentId}\"",
                        $"src=\"cid:{attachment.ContentId}\"");
                }

                _logger.LogDebug("Final HTML body: {html}", html);

                email.Body = new Microsoft.Graph.Models.ItemBody
                {
                    Content = html,
                    ContentType = Microsoft.Graph.Models.BodyType.Html
                };
            }
            else
            {
                // Used only when there is no HTML part; a message with neither kind of body
                // becomes an empty text body.
                email.Body = new Microsoft.Graph.Models.ItemBody
                {
                    Content = mimeMessage.TextBody ?? "",
                    ContentType = Microsoft.Graph.Models.BodyType.Text
                };
            }

            // Attachments stays null when there are none, so no empty list is sent.
            if (attachments.Any())
            {
                email.Attachments = attachments;
            }

            var requestBody = new SendMailPostRequestBody
            {
                Message = email,
                SaveToSentItems = true
            };

            try
            {
                // The mailbox addressed in Users[...] is the one that sends, so senderAddress
                // decides both the sender and where the Sent Items copy goes. The Prefer header
                // asks Graph for UTC times.
                await _graphClient.Users[senderAddress].SendMail.PostAsync(requestBody, requestConfiguration =>
                {
                    requestConfiguration.Headers.Add("Prefer", "outlook.timezone=\"UTC\"");
                });
            }
            catch (Microsoft.Graph.Models.ODataErrors.ODataError ex)
            {
                // If we get an error using the original sender, try falling back to default
                if (useOriginalSender)
                {
                    // Retries once as the default mailbox with the configured display name, and
                    // only when the failed attempt used the original sender. Recipients, body and
                    // attachments stay unchanged.
                    email.From.EmailAddress = new Microsoft.Graph.Models.EmailAddress { Address = _defaultFromAddress, Name = _fromDisplayName };
                    // The first post marked every model as sent; mark them changed so that the whole body is posted again
                    foreach (var model in email.ToRecipients.Concat(email.CcRecipients).Concat(email.BccRecipients).Cast<Microsoft.Kiota.Abstractions.Store.IBackedModel>().Concat(attachments).Append(requestBody))
                    {
                        model.BackingStore.InitializationCompleted = false;
                    }
                    // An exception from this retry, or from the rethrow below, is not handled by
                    // the general clause that follows, because a catch clause does not catch
                    // exceptions raised in a sibling catch; it leaves the method as thrown.
                    await _graphClient.Users[_defaultFromAddress].SendMail.PostAsync(requestBody, requestConfiguration =>
                    {
                        requestConfiguration.Headers.Add("Prefer", "outlook.timezone=\"UTC\"");
                    });
                }
                else
                {
                    // Keeps the ODataError as the inner exception and puts Graph's error message
                    // in the new message.
                    throw new Exception($"Failed to send email: {ex.Error?.Message}", ex);
                }
            }
            catch (Exception ex)
            {
                // Any non-Graph error from the first post is wrapped, with the cause kept as the
                // inner exception.
                throw new Exception($"Failed to send email", ex);
            }
        }

        private string? GetDisplayName(IMailbox mailbox)
        {
            var match = System.Text.RegularExpressions.Regex.Match(mailbox.AsAddress(), "\"?([^\"<]+)\"?\\s*<(.+)>");
            return match.Success ? match.Groups[1].Value.Trim() : null;
        }
    }
}
