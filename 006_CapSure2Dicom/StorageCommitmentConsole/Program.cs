using System;
using CapSure2.Core.Log;

namespace CapSure2.Dicom.DicomLib.StorageCommitment
{
    /// <summary>
    /// Runs StorageCommitmentService from a console (port 104) until Enter is pressed; the listener
    /// logs to the console.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            StorageCommitmentService service = new StorageCommitmentService { Logger = new ConsoleLogger() };
            service.Start(args);
            Console.WriteLine("Press Enter to stop.");
            Console.ReadLine();
            service.Stop();
        }

        private class ConsoleLogger : ILogger
        {
            public void Debug(string message) { Console.WriteLine("DEBUG " + message); }
            public void Info(string message) { Console.WriteLine("INFO " + message); }
            public void Error(string message) { Console.WriteLine("ERROR " + message); }
            public void Error(string message, Exception exception) { Error(message + " " + exception); }
            public void Fatal(string message, Exception exception) { Console.WriteLine("FATAL " + message + " " + exception); }
        }
    }
}
