namespace PelvatraOmegaCommon
{
    /// <summary>
    /// Marks the web-API object of an Omega module that the Omega service hosts.
    /// </summary>
    public interface OmegaWebApiInterface
    {
    }
}
