// Stand-in for the GM licence web service (see RefusingLicenseService4): started for runs on this machine
// as `mono LicenseService4StandIn.exe [port]` (default 9121, the port of 043's Settings default).
using System;
using System.Threading;

namespace LicenseService4StandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9121;
            using (RefusingLicenseService4 service = new RefusingLicenseService4(port))
            {
                service.Start();
                Console.WriteLine("Licence service stand-in on http://127.0.0.1:" + port + "/LicenseService.asmx, refusing every key");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
