namespace PelvatraOmegaCommon
{
    /// <summary>
    /// Role of a generator. DEPRECATED means the role is not yet known.
    /// </summary>
    public enum EngineType
    {
        DEPRECATED = 0,
        Primary = 1,
        Secondary = 2,
        Offload = 3
    }

    /// <summary>
    /// Key names of common settings.
    /// </summary>
    public static class MagicWord
    {
        public const string SYSTEM_WORKING_MODE = "SYSTEM_WORKING_MODE";
        public const string TRAIL_MODE_EMAIL_REDIRECT = "TRAIL_MODE_EMAIL_REDIRECT";
    }

    /// <summary>
    /// Kind of a user event, recorded as its severity.
    /// </summary>
    public enum EventType
    {
        Administrator = 1
    }

    public enum UserEventSeverity
    {
        Important = 1
    }
}
