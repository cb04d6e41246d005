using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using log4net;
using PelvatraCommon;

namespace PelvatraUrgentMessage
{
    /// <summary>
    /// Sends the product's own alerts by email with the Alert Mechanism's mail settings.
    /// </summary>
    public static class GlobalVariables
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null until ReadMailConfigXml has read the settings.
        /// </summary>
        public static MailConfig MailConfig { get; set; }

        public static string ProductName { get; set; }
        public static string ProductEngine { get; set; }
        public static string EngineIPAddress { get; set; }
        public static string EngineAlias { get; set; }

        /// <summary>
        /// Where the Alert Mechanism is: its engine name and machine, whether that machine is
        /// another one, and its home folder or share name.
        /// </summary>
        public static string AAM_server { get; set; }
        public static string AAM_server_netbios { get; set; }
        public static bool AAM_remote { get; set; }
        public static string AAM_share { get; set; }

        /// <summary>
        /// Loads MailConfig.xml from the Alert Mechanism's home folder. When it cannot be read,
        /// MailConfig becomes null (mail not configured), or with bThrowOnError the error is
        /// thrown.
        /// </summary>
        public static void ReadMailConfigXml(bool bThrowOnError)
        {
            string path = null;
            try
            {
                string home;
                if (AAM_share.IndexOf('\\') >= 0 || AAM_share.IndexOf('/') >= 0)
                    home = Utilities.GetUNCPath(AAM_server_netbios, AAM_share, !AAM_remote);
                else
                    home = string.Format(@"\\{0}\{1}", AAM_server_netbios, Utilities.GetMotorShare(AAM_server, AAM_server_netbios, AAM_share));

                path = Path.Combine(home, "MailConfig.xml");
                MailConfig = Utilities.XmlDeserializeFromString<MailConfig>(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                MailConfig = null;
                log.DebugFormat("Could not read mail configuration {0}: {1}", path, ex.ExceptionSimpleToString());
                if (bThrowOnError)
                    throw;
            }
        }

        /// <summary>
        /// Sends one alert mail. to, cc and bcc are lists separated by ',' or ';' (to defaults to
        /// the urgent address); attachments are file paths, shown under attachmentNames[path] when
        /// given. priority above 0 is high, below 0 low. Only SMTP can send from here.
        /// </summary>
        public static bool DoSystemAlert(int priority, string subject, string body, string to, out string error, string[] attachments, string cc, string bcc, Dictionary<string, string> attachmentNames)
        {
            error = null;
            try
            {
                if (MailConfig?.IsConfigured != true)
                {
                    error = "Email is not configured";
                    return false;
                }

                SmtpConfiguration smtp = MailConfig.internet_send_configuration;
                if (smtp?.IsConfigured != true)
                {
                    error = "Email is configured for EWS or MAPI, which cannot send from this host";
                    return false;
                }

                if (string.IsNullOrEmpty(to))
                    to = MailConfig.UrgentEmailAddress;

                using (MailMessage message = new MailMessage())
                {
                    string from = string.IsNullOrEmpty(smtp.from) ? "PelvatraOmega@" + (string.IsNullOrEmpty(ProductEngine) ? Environment.MachineName : ProductEngine) : smtp.from;
                    message.From = new MailAddress(from, ProductName ?? "Pelvatra Omega");
                    AddAddresses(message.To, to);
                    AddAddresses(message.CC, cc);
                    AddAddresses(message.Bcc, bcc);
                    if (message.To.Count + message.CC.Count + message.Bcc.Count == 0)
                    {
                        error = "No email recipient";
                        return false;
                    }

                    message.Subject = subject;
                    message.Body = string.IsNullOrEmpty(ProductEngine) ? body : string.Format("{0}\r\n\r\n--\r\n{1} Generator: {2} ({3})", body, ProductName, ProductEngine, EngineIPAddress);
                    message.Priority = priority > 0 ? MailPriority.High : (priority < 0 ? MailPriority.Low : MailPriority.Normal);

                    foreach (string file in attachments ?? new string[0])
                    {
                        Attachment attachment = new Attachment(file);
                        string name;
                        if (attachmentNames != null && attachmentNames.TryGetValue(file, out name))
                            attachment.Name = name;
                        message.Attachments.Add(attachment);
                    }

                    using (SmtpClient client = new SmtpClient(smtp.server, smtp.port) { EnableSsl = smtp.ssl })
                    {
                        if (!string.IsNullOrEmpty(smtp.logon))
                            client.Credentials = new NetworkCredential(smtp.logon, Utilities.EncryptOrDecryptPassword(smtp.logon, smtp.password, false));

                        client.Send(message);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                error = ex.ExceptionSimpleToString();
                log.DebugFormat("Failed to send '{0}': {1}", subject, ex.ExceptionToString());
                return false;
            }
        }

        private static void AddAddresses(MailAddressCollection addresses, string list)
        {
            foreach (string address in (list ?? string.Empty).Split(new char[] { ',', ';' }).Select(m => m.Trim()).Where(m => m.Length > 0))
                addresses.Add(address);
        }
    }
}
