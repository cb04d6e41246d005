namespace GaldeZa.Services
{
    /// <summary>
    /// A user allowed to authenticate with the relay (SmtpRelay:Users)
    /// </summary>
    public class SmtpUser
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
