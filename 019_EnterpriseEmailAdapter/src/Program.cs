/*
 * Entry point that keeps one running instance: it takes a named mutex, and if another process
 * already holds it, kills one other process with the same name and carries on. It then sets up the
 * logger and passes the single command-line argument, a file path, to EmailAdapter, whose
 * constructor does all the work.
 */
using System;
using System.Threading;
using EnterpriseEmailAdapter.Utilities;
using RenviVex;

namespace EnterpriseEmailAdapter
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            bool createdNew;
            
            // createdNew is false when the mutex already exists; the mutex stays held until Main
            // ends and the using block disposes it.
            using (var mutex = new Mutex(true, "ENTEMAILADAPTER{a30555d4-6101-4dc0-98c2-337ce8d5c181}", out createdNew))
            {
                if (createdNew == false)
                {
                    // Any failure to find or kill the other process is swallowed, leaving
                    // createdNew false so this instance exits without starting.
                    try
                    {
                        var procs = System.Diagnostics.Process.GetProcessesByName("EnterpriseEmailAdapter");
                        var myId = System.Diagnostics.Process.GetCurrentProcess().Id;
                        foreach(var proc in procs)
                        {
                            if (proc.Id != myId)
                            {
                                proc.Kill();
                                // Waits at most one second for it to exit; startup goes ahead
                                // either way.
                                proc.WaitForExit(1000);
                                createdNew = true;
                                break;
                            }
                        }
                    }
                    catch { }
                }

                if (createdNew == true)
                {
                    var prog = new Program();
                    prog.Start(args);
                }
            }
        }

        private void Start(string[] args)
        {
            Logger.Instance.SetProjectName("EnterpriseEmailAdapter", "");

            Log(LogMsgSource.eUserLog, "Program.Start()");

            // With any other argument count, only the start is logged.
            if (args != null && args.Length == 1)
            { 
                var emailAdapter = new EmailAdapter(args[0], Log);
            }
        }

        private void Log(LogMsgSource type, string message)
        {
            var now = DateTime.Now;

            // hh is 12-hour time with no AM/PM marker, so 2:05 PM logs as 02:05.
            var strNow = now.ToString("[MM/dd/yyyy hh:mm:ss.ffff] ");
            Logger.Instance.log(type, strNow + message);
        }
    }
}
