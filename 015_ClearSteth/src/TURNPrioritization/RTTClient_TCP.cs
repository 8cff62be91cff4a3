/*
 * Measures the average round-trip time to a TCP TURN server, either directly or through a proxy.
 * It times repeated Echo calls on a background task and reports the mean of the successful
 * attempts in milliseconds, or -1 if none succeeded, together with the caller's token.
 */
using System;
using ZalsaNex;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Numerics;

namespace TURNPrioritization
{
    class RTTClient_TCP
    {
        /// <summary>
        /// Passed back unchanged to the completion callback, so the caller can match each result to
        /// its server.
        /// </summary>
        private object _token;
        private TCPTURNClient client;
        private string _address;
        private int _port;
        private bool _useProxy;
        private string _proxyAddress;
        private int _proxyPort;
        public RTTClient_TCP(string address, int port, object token)
        {
            _address = address;
            _port = port;
            _useProxy = false;
            _token = token;

            this.client = new TCPTURNClient();
        }

        /// <summary>
        /// Setting _useProxy makes every probe go through Echo_Proxy.
        /// </summary>
        public RTTClient_TCP(string address, int port, string proxyAddress, int proxyPort, object token)
        {
            _address = address;
            _port = port;
            _useProxy = true;
            _proxyAddress = proxyAddress;
            _proxyPort = proxyPort;
            _token = token;

            this.client = new TCPTURNClient();
        }

        /// <summary>
        /// Returns at once and does the work on a LongRunning task, so the callback runs on that
        /// task's thread rather than the caller's.
        /// </summary>
        public void BeginGetAverage(int total, int msTimeout, Action<double, object> completedCallback)
        {
            Action<object> run = (obj) =>
            {
                Stopwatch sw = new Stopwatch();
                long[] ticks = new long[total];
                
                for (int i = 0; i < total; i++)
                {
                    bool Result = false;
                    sw.Restart();
                    if (_useProxy)
                    {
                        Result = this.client.Echo_Proxy(_proxyAddress, _proxyPort, _address, _port, msTimeout);
                    }
                    else
                    {
                        Result = this.client.Echo(_address, _port, msTimeout);
                    }
                    sw.Stop();
                    // The connection is dropped after every probe, whether or not it succeeded.
                    this.client.Disconnect(false);
                    double ResultTime = (double)sw.ElapsedTicks / (double)Stopwatch.Frequency * 1000;
                    // An echo that returns true but takes msTimeout or longer still counts as
                    // failed. Example: with msTimeout 500, a 620 ms echo is stored as -1.
                    if(Result == true && (ResultTime < msTimeout))
                        ticks[i] = sw.ElapsedTicks;
                    else// No response, so lets set it to -1 and handle it later
                        ticks[i] = -1;
                }
                long average = -1;
                if (total > 0)
                {
                    int total_success = 0;
                    // Summing into a BigInteger means the tick total cannot overflow a long.
                    BigInteger sum = new BigInteger(0);
                    for (int i = 0; i < total; i++)
                    {
                        if (ticks[i] != -1)
                        {
                            sum += ticks[i];
                            total_success++;
                        }
                    }
                    if(total_success > 0)
                    {
                        // This is integer division: ticks of 1000 and 1003 average to 1001.
                        sum /= total_success;
                        average = (long)sum;
                    }
                }
                
                double Result2 = -1;
                if(average != -1)
                    Result2 = ((double)average / (double)Stopwatch.Frequency) * 1000;

                if (completedCallback != null)
                    completedCallback.Invoke(Result2, _token);
            };
            Task task = new Task(run, null, TaskCreationOptions.LongRunning);
            task.Start();
        }
    }
}
