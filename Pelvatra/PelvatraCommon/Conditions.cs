namespace PelvatraCommon
{
    /// <summary>
    /// How a number (or a date) is compared with the one or two limits of a filter.
    /// </summary>
    public enum NumericCondition
    {
        Equal = 0,
        NotEqual = 1,
        GreaterThan = 2,
        LessThan = 3,
        Between = 4,
        NotBetween = 5
    }

    /// <summary>
    /// How a text is compared with the value of a filter.
    /// </summary>
    public enum TextCondition
    {
        Contains = 0,
        NotContains = 1,
        Equal = 2,
        NotEqual = 3,
        StartsWith = 4,
        EndsWith = 5
    }
}
