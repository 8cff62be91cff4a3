/*
 * Measures UDP round-trip time to a server by sending a fixed small datagram and waiting for any
 * reply on a single bound socket. The constructor resolves the host, taking a literal IP as is or
 * the first DNS result. It then binds a local socket of the matching address family on a port the
 * OS picks. BeginGetAverage repeats send-and-wait on a long-running task and reports the mean
 * successful time in milliseconds, or -1, together with the caller's token.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using ZalsaNex;
using System.Threading.Tasks;
using System.Numerics;

namespace TURNPrioritization
{
    class RTTClient_UDP
    {
        private UdpClient sock;
        private IPEndPoint remotehost;
        private object _token;
        /// <summary>
        /// The same payload goes out on every probe. Replies are never compared with it.
        /// </summary>
        private byte[] stunrequest = new byte[] { 0x6d, 0x73, 0x67 };

        public RTTClient_UDP(string address, int port, object token)
        {
            // Exceptions are only written to the console. A failed resolution or bind leaves sock
            // or remotehost null, and SendEcho and WaitForEcho then catch the resulting exceptions
            // and report failure.
            try
            {
                _token = token;
                IPAddress ipaddress = null;
                this.GetIPAddress(address, out ipaddress);
                // Binding to port 0 lets the OS choose a free port. The local family follows the
                // target: IPv6Any for an IPv6 target, and IPv4 any otherwise, including when
                // resolution failed.
                this.sock = new UdpClient(new IPEndPoint((ipaddress != null && ipaddress.AddressFamily == AddressFamily.InterNetworkV6) ? IPAddress.IPv6Any : IPAddress.Parse("0.0.0.0"), 0));
                this.remotehost = new IPEndPoint(ipaddress, port);
            }
            catch (Exception ex)
            {
                Console.WriteLine("RTTClient_UDP() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns true when ip is non-empty and neither parsing nor the DNS lookup threw. On
        /// false, ipaddress stays null.
        /// </summary>
        private bool GetIPAddress(string ip, out IPAddress ipaddress)
        {
            ipaddress = null;

            try
            {
                if (!string.IsNullOrEmpty(ip))
                {
                    if (isIpAddress(ip))
                    {
                        ipaddress = IPAddress.Parse(ip);
                    }
                    else
                    {
                        IPAddress[] hostIPs = Dns.GetHostAddresses(ip);
                        // Takes the first address DNS returns, which may be IPv4 or IPv6. An empty
                        // result would throw here, be caught, and give false.
                        ipaddress = hostIPs[0];
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("RTTClient_UDP.GetIPAddress() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// True only when TryParse succeeds with an IPv4 or IPv6 family. A host name gives false
        /// and is sent to DNS instead.
        /// </summary>
        private bool isIpAddress(string addr)
        {
            bool valid = false;
            IPAddress tempAddr;
            if (IPAddress.TryParse(addr, out tempAddr))
            {
                switch (tempAddr.AddressFamily)
                {
                    case System.Net.Sockets.AddressFamily.InterNetwork:
                        valid = true;
                        break;
                    case System.Net.Sockets.AddressFamily.InterNetworkV6:
                        valid = true;
                        break;
                    default:
                        valid = false;
                        break;
                }
            }
            return valid;
        }



        public void BeginGetAverage(int total, int msTimeout, Action<double, object> completedCallback)
        {
            Action<object> run = (obj) =>
            {
                Stopwatch sw = new Stopwatch();
                long[] ticks = new long[total];

                for (int i = 0; i < total; i++)
                {
                    bool SendResult = false, WaitResult = false;
                    sw.Restart();
                    // The wait still runs after a failed send, so that probe can take up to
                    // msTimeout before it is recorded as -1.
                    if (SendEcho())
                    {
                        SendResult = true;
                    }

                    if (WaitForEcho(msTimeout))
                    {
                        WaitResult = true;
                    }
                    sw.Stop();
                    double ResultTime = (double)sw.ElapsedTicks / (double)Stopwatch.Frequency * 1000;
                    // A probe counts only if both steps succeed and the total time, send included,
                    // stays under msTimeout. Example: with timeout 300, a reply at 310 ms is
                    // stored as -1.
                    if (SendResult == true && WaitResult == true && (ResultTime < msTimeout))
                        ticks[i] = sw.ElapsedTicks;
                    else// No response, so lets set it to -1 and handle it later
                        ticks[i] = -1;
                }
                long average = -1;
                if(total > 0)
                { 
                    int total_success = 0;
                    BigInteger sum = new BigInteger(0);
                    for (int i = 0; i < total; i++)
                    {
                        if (ticks[i] != -1)
                        {
                            sum += ticks[i];
                            total_success++;
                        }
                    }
                    if (total_success > 0)
                    {
                        // This is integer division on the tick sum, so any fractional tick is
                        // dropped before the value is converted to ms.
                        sum /= total_success;
                        average = (long)sum;
                    }
                }

                double Result2 = -1;
                if (average != -1)
                    Result2 = ((double)average / (double)Stopwatch.Frequency) * 1000;
                if (completedCallback != null)
                    completedCallback.Invoke(Result2, _token);
            };
            Task task = new Task(run, null, TaskCreationOptions.LongRunning);
            task.Start();
        }

        /// <summary>
        /// Any send error returns false instead of throwing.
        /// </summary>
        private bool SendEcho()
        {
            try
            {
                sock.Client.SendTo(this.stunrequest, remotehost);//first call to setup firewalls
                return true;
            }
            catch (Exception)
            {
                
            }
            return false;
        }

        private bool WaitForEcho(int msTimeout)
        {
            try
            {
                // Poll takes microseconds, so 1000 * msTimeout waits msTimeout milliseconds; for
                // example, 250 ms becomes 250000 µs.
                if (sock.Client.Poll(1000 * msTimeout, SelectMode.SelectRead))
                {
                    int bytes = 0;
                    try
                    {
                        // Any datagram of at least one byte counts as the echo, whatever it
                        // contains. On Windows, a datagram longer than 50 bytes makes Receive
                        // throw; that is caught and treated as failure.
                        Byte[] msg = new Byte[50];
                        bytes = this.sock.Client.Receive(msg);
                        if (bytes > 0)
                        {
                            return true;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception)
            {

            }
            return false;
        }
        

    }
}
