namespace AAM_DATA.Models
{
    /// <summary>
    /// An email alert: a row of VALNEVO_AAM_ALERT whose DISCRIMINATOR is alertemail. EmailType is
    /// a PelvatraCommon.MailType.
    /// </summary>
    public class AlertEmailTable : AlertTable
    {
        public int? EmailType { get; set; }
    }
}
