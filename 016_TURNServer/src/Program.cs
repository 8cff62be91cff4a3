/*
 * Starts the TURN server as a single instance: a named mutex stops a second copy from running,
 * command-line arguments give the IP and port, and a TCP pool with file-based link checking plus a
 * UDP pool are created on that address. The main thread then sleeps in an endless loop so the
 * process keeps running.
 */
using System;
using System.Linq;
using RenviVex;
using System.Net.Sockets;
using ZalsaNex;
using System.Threading;
using System.Runtime.InteropServices;


namespace TURNServer
{
    class Program
    {
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("kernel32", SetLastError = true)]
        static extern bool AllocConsole();

       
        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();

        static void Main(string[] args)
        {
            string mutex_id = "TURNServer{1dd21eca-4a7f-4101-940b-6e06e449ebba}";
            bool createdNew = false;
            // If another process already owns the mutex name, createdNew is false and Main returns
            // at once without starting anything.
            using (System.Threading.Mutex mutex = new System.Threading.Mutex(true, mutex_id, out createdNew))
            {
                if (createdNew)
                {
                    RenviVex.Logger.Instance.SetProjectName("CSComm", "");
                    LogWrapper.Instance.log(LogMsgSource.BOTH, "Starting server...");

                    //get ip and port from args
                    string ip = "127.0.0.1";
                    int port = 0;
                    if (args != null)
                    {
                        if (args.Length >= 1)
                        {
                            ip = args[0];
                        }
                        if (args.Length >= 2)
                        {
                            try
                            {
                                port = Convert.ToInt32(args[1]);
                            }
                            catch
                            {
                                Console.WriteLine("Invalid port. Expecting Int32 value.");
                            }
                        }
                    }


                    TCPServer_Pool_LinkChecker serverPool = new TCPServer_Pool_LinkChecker(ip, port, TCPLinkOption.SIMPLETCPLINK2, LinkCheckerOption.CHECKLINKBYFILE, Log);
                    UDPServer_Pool udpServerPool = new UDPServer_Pool(ip, port, UDPLinkOption.SIMPLEUDPLINK);
                    while (true)
                    {
                        Thread.Sleep(5000);
                    }
                }
            }
        }

        /// <summary>
        /// Passed to the TCP pool as its log sink, writing each message both to the shared logger
        /// and to the console.
        /// </summary>
        private static void Log(string message)
        {
            RenviVex.Logger.Instance.log(LogMsgSource.BOTH, message);
            Console.WriteLine(message);
        }
    }
}
