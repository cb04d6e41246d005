namespace AAMCommon
{
    /// <summary>
    /// How the Alert Mechanism runs: inside Pelvatra Omega (no service of its own), as its own
    /// standalone service with a database, or as a listener or sender service that works for a
    /// mother Alert Mechanism and has no database.
    /// </summary>
    public enum AAMServiceType
    {
        AAMService = 0,
        StandaloneAAMService = 1,
        AlertListener = 2,
        AlertSender = 3
    }
}
