/*
 * Shape of the Alert Mechanism's MailConfig.xml as XmlSerializer reads it, with one optional block
 * for each way of sending mail (SMTP, EWS, MAPI). Each block counts as usable when its key setting
 * is filled in, and MailConfig counts as configured when any block is.
 */
using System.Xml.Serialization;

namespace PelvatraUrgentMessage
{
    /// <summary>
    /// The Alert Mechanism's mail settings (MailConfig.xml in its home folder). Passwords are kept
    /// encrypted with their logon as key.
    /// </summary>
    public class MailConfig
    {
        /// <summary>
        /// Fallback recipient that DoSystemAlert uses when no to list is given.
        /// </summary>
        public string UrgentEmailAddress { get; set; }
        public SmtpConfiguration internet_send_configuration { get; set; }
        public EwsConfiguration ews_configuration { get; set; }
        public MapiConfiguration mapi_configuration { get; set; }

        /// <summary>
        /// Computed, so XmlSerializer neither writes it nor expects it in the file.
        /// </summary>
        [XmlIgnore]
        public bool IsConfigured
        {
            get
            {
                return internet_send_configuration?.IsConfigured == true || ews_configuration?.IsConfigured == true || mapi_configuration?.IsConfigured == true;
            }
        }
    }

    public class SmtpConfiguration
    {
        public string server { get; set; }
        /// <summary>
        /// Stays 25 when the file has no port element.
        /// </summary>
        public int port { get; set; } = 25;
        public bool ssl { get; set; }
        public string logon { get; set; }
        public string password { get; set; }
        public string from { get; set; }

        [XmlIgnore]
        public bool IsConfigured { get { return !string.IsNullOrEmpty(server); } }
    }

    public class EwsConfiguration
    {
        public string url { get; set; }
        public string logon { get; set; }
        public string password { get; set; }

        [XmlIgnore]
        public bool IsConfigured { get { return !string.IsNullOrEmpty(url); } }
    }

    public class MapiConfiguration
    {
        public string profile { get; set; }

        [XmlIgnore]
        public bool IsConfigured { get { return !string.IsNullOrEmpty(profile); } }
    }
}
