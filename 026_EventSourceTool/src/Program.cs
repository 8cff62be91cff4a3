/*
 * Registers the sole command-line argument as a Windows event log source, in a log of the same
 * name, and exits quietly otherwise.
 */
using System;
using System.Diagnostics;

namespace EventSourceTool
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                string sSource = "";

                // Zero or several arguments leave the source empty, so the program returns.
                if (args.Length == 1)
                {
                    sSource = args[0];
                }

                if (string.IsNullOrEmpty(sSource))
                {
                    return;
                }

                if (!EventLog.SourceExists(sSource))
                {
                    // The log name equals the source name.
                    EventLog.CreateEventSource(sSource, sSource);
                }
            }
            catch (Exception)
            {
                // silently ignore
            }
        }
    }
}
