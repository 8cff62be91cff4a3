/*
 * Measures the average round-trip time to one TURN endpoint by running a number of timed Echo
 * calls on a background task. It reports the mean in milliseconds to a callback together with the
 * caller's token. Every sample connects, echoes and disconnects through the same TCPClient_TURN,
 * so overlapping BeginGetAverage calls on one instance share that client.
 */
using System;
using System.Diagnostics;
using System.Numerics;
using System.Threading.Tasks;

namespace TeldaVik.TCP.Clients
{
    public class TCPClient_RTT_TURN
    {
        /// <summary>
        /// Opaque value handed back unchanged to the completion callback, so callers can tell
        /// measurements apart.
        /// </summary>
        private object _token;

        private TCPClient_TURN client;
        private string _address;
        private int _port;

        #region Forwarders

        public HTTPProxy Proxy
        {
            get { return client.Proxy; }
            set { client.Proxy = value; }
        }

        #endregion

        #region public functions

        public TCPClient_RTT_TURN(string address, int port, object token)
        {
            _address = address;
            _port = port;

            _token = token;

            client = new TCPClient_TURN(-1, null, null);
        }

        /// <summary>
        /// Samples that fail or last msTimeout ms or more are stored as -1 and left out of the
        /// average. The callback receives -1 when no sample counted or total is 0.
        /// </summary>
        public void BeginGetAverage(int total, int msTimeout, Action<double, object> completedCallback)
        {
            var task = new Task<double>((obj) =>
            {
                Stopwatch sw = new Stopwatch();
                var testTimes = new long[total];
                for (int i = 0; i < total; i++)
                {
                    sw.Restart();

                    var success = client.Echo(_address, _port, msTimeout);

                    sw.Stop();
                    client.Disconnect();
                    // Converts ticks to milliseconds: with a Frequency of 10,000,000, 250,000
                    // ticks is 25 ms.
                    var duration = (double)sw.ElapsedTicks / (double)Stopwatch.Frequency * 1000.0;
                    if ((success == true) && (duration < msTimeout))
                    {
                        testTimes[i] = sw.ElapsedTicks;
                    }
                    else
                    {
                        testTimes[i] = -1;
                    }
                }
                long averageRTT = -1;
                if (total > 0)
                {
                    int count = 0;
                    // BigInteger keeps the tick sum from overflowing long. For example, samples of
                    // 200,000 and 400,000 ticks plus one -1 give 600,000 / 2 = 300,000 ticks,
                    // which is 30 ms at the frequency above.
                    var sum = new BigInteger(0);
                    for (int i = 0; i < total; i++)
                    {
                        if (testTimes[i] != -1)
                        {
                            sum = sum + testTimes[i];
                            count++;
                        }
                    }
                    if (count > 0)
                    {
                        sum = sum / count;
                        averageRTT = (long)sum;
                    }
                }
                double rttRet = -1;
                if (averageRTT != -1)
                {
                    rttRet = ((double)averageRTT / (double)Stopwatch.Frequency * 1000.0);
                }
                if (completedCallback != null)
                {
                    completedCallback(rttRet, _token);
                }

                return rttRet;
            }
            , null
            , TaskCreationOptions.LongRunning);
            // LongRunning asks for a dedicated thread, since the loop blocks on network calls for
            // up to total × msTimeout or longer.
            task.Start();
        }

        #endregion
    }
}
