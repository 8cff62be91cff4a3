using System;
using System.ComponentModel.Composition;
using CapSure2.Core;
using CapSure2.Core.Log;
using RenviVex;

namespace CapSure2
{
    /// <summary>
    /// The "CapSure2.Logging" service: hands each service and module a logger that writes through
    /// RenviVex.Logger (set up by App.OnStartup). Declared in the exe, whose catalog MEF reads
    /// first, so it is registered before the services that ask for it in their Init.
    /// </summary>
    [Export(typeof(IService))]
    public class LoggingService : IService, ILoggerManagerService
    {
        public string Name
        {
            get { return eStdServices.Logging; }
        }

        public void Init(ICore core)
        {
        }

        public ILogger GetLogger(string serviceName)
        {
            return new ServiceLogger(serviceName);
        }

        private class ServiceLogger : ILogger
        {
            private string _serviceName;

            public ServiceLogger(string serviceName)
            {
                _serviceName = serviceName;
            }

            public void Debug(string message)
            {
                Write(LogMsgSource.Debug, message);
            }

            public void Info(string message)
            {
                Write(LogMsgSource.Information, message);
            }

            public void Error(string message)
            {
                Write(LogMsgSource.Error, message);
            }

            public void Error(string message, Exception exception)
            {
                Write(LogMsgSource.Error, message + " " + exception);
            }

            public void Fatal(string message, Exception exception)
            {
                Write(LogMsgSource.Fatal, message + " " + exception);
            }

            private void Write(LogMsgSource src, string message)
            {
                Logger.Instance.log(src, "[" + _serviceName + "] " + message);
            }
        }
    }
}
