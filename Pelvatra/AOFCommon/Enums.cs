namespace AOFCommon
{
    /// <summary>
    /// Whether a data store keeps raw data points (SAVE_RAW_DATA).
    /// </summary>
    public enum DS_SAVERAW
    {
        NOTSAVE = 0,
        DEFAULTTODB = 1
    }

    /// <summary>
    /// Unit of a data store's custom aggregation interval (INTERVAL_UNIT).
    /// </summary>
    public enum DS_INTERVAL
    {
        MINUTE = 1,
        HOUR = 2,
        DAY = 3
    }

    /// <summary>
    /// How the Forecaster runs: inside Pelvatra Omega, or as its own standalone service.
    /// </summary>
    public enum AOFServiceType
    {
        AOFService = 0,
        StandaloneAOFService = 1
    }
}
