using System;

namespace CapSure2.Core.Log
{
    /// <summary>
    /// Logger of one service or module, handed out by the logging service (ILoggerManagerService).
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);
        void Info(string message);
        void Error(string message);
        void Error(string message, Exception exception);
        void Fatal(string message, Exception exception);
    }
}
