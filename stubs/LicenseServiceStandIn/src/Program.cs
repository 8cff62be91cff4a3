// Stand-in for the licence web service of CapSure2 (041) and of the licence agent (043) (see
// RefusingLicenseService): started for runs on this machine as
// `mono LicenseServiceStandIn.exe [port] [refusal]` (defaults 9120, InvalidKey).
using System;
using System.Threading;

namespace LicenseServiceStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9120;
            Refusal refusal = args.Length > 1 ? (Refusal)Enum.Parse(typeof(Refusal), args[1], true) : Refusal.InvalidKey;
            using (RefusingLicenseService service = new RefusingLicenseService(port, refusal))
            {
                service.Start();
                Console.WriteLine("Licence service stand-in on http://127.0.0.1:" + port + "/LicenseService.asmx, refusing with " + refusal);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
