namespace CapSure2.Core.WelchAllynCardioModule
{
    /// <summary>
    /// The WACP service interface
    /// </summary>
    public interface IWelchAllynCardioModule
    {
        /// <summary>
        /// Get the status of the WACP connection
        /// </summary>
        /// <returns>The WACP connection status</returns>
        string GetStatus();
    }
}
