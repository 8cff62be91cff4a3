namespace CapSure2.Core.Log
{
    /// <summary>
    /// Handles Log requests.
    /// Use this service to get a reference to another service's logger.
    /// </summary>
    public interface ILoggerManagerService
    {
        /// <summary>
        /// Loggers are looked up by the service name string.
        /// </summary>
        ILogger GetLogger(string serviceName);
    }
}
