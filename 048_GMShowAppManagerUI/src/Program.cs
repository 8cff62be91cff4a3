/*
 * Creates a connection with no message handler and tries to connect up to five times, one second
 * apart. On the first success it sends a request marking the monitor UI visible to the server,
 * then stops retrying.
 */
using System;
using ZalsaNex;

namespace GMShowAppManagerUI
{
    class Program
    {
        public static EC_Connection _EC_Connection = null;
        static void Main(string[] args)
        {
            _EC_Connection = new EC_Connection(null);
            AlwaysConnectedToEncounterConnection();
        }

        private static void AlwaysConnectedToEncounterConnection()
        {
            bool previousRes = false;
            // If all five attempts fail, the loop ends after about five seconds without sending
            // anything.
            for (int i = 0; i < 5; ++i)
            {
                bool res = _EC_Connection.ConnectToEncounterConnection();
                if (res)
                {
                    SetApplicationVisibilityReq msg = new SetApplicationVisibilityReq();
                    msg.Init(ApplicationEndpoint.CapSureMonitorUI, ApplicationEndpoint.ECServer, ApplicationVisibilityState.Visible);
                    byte[] rawData = msg.GetXml();
                    _EC_Connection.SendToRemote(rawData);

                    Console.WriteLine("Connected and sent msg");

                    // Main returns right after this loop, so this pause is the last delay before
                    // the process ends.
                    System.Threading.Thread.Sleep(1000);
                    break;
                }
                else
                {
                    Console.WriteLine("Failed to connect");
                    if (res != previousRes)
                    {
                        previousRes = res;
                    }
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }
    }
}
