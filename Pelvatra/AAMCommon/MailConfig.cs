namespace AAMCommon
{
    /// <summary>
    /// The Alert Mechanism's mail settings, stored as XML under MAIL_CONFIG. Forwarder names the
    /// Email Forwarder as [engine@]machine, empty when none is used.
    /// </summary>
    public class MailConfig
    {
        public string Forwarder { get; set; }
    }

    /// <summary>
    /// The Alert Mechanism's SMS settings, stored as XML under GSM_CONFIG. Forwarder as in
    /// MailConfig.
    /// </summary>
    public class GSMConfig
    {
        public string Forwarder { get; set; }
    }
}
