/*
 * Measures UDP round-trip time to one host: it sends a small fixed datagram, waits for any reply,
 * and averages the successful timings. The constructor resolves the host and binds a socket to an
 * ephemeral local port; BeginGetAverage then runs all rounds on a long-running task and passes the
 * mean in milliseconds, or -1, with the caller's token to a callback.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Numerics;

namespace TeldaVik.UDP.Clients
{
    public class UDPClient_RTT_TURN
    {
        /// <summary>
        /// Fixed three-byte payload sent each round; the reply content is never checked.
        /// </summary>
        byte[] stunrequest = new byte[] { (byte)'m', (byte)'s', (byte)'g' };

        private UdpClient sock;
        private IPEndPoint remotehost;
        private object _token = null;
        
        /// <summary>
        /// Failures are printed, not thrown, leaving the object without a remote endpoint when
        /// resolution fails.
        /// </summary>
        public UDPClient_RTT_TURN(string address, int port, object token)
        {
            try
            {
                _token = token;
                IPAddress remoteAddr;
                GetIPAddress(address, out remoteAddr);
                sock = new UdpClient(new IPEndPoint(IPAddress.Parse("0.0.0.0"), 0));
                remotehost = new IPEndPoint(remoteAddr, port);
            }
            catch (Exception _e)
            {
                Console.WriteLine("RTTClient_UDP() threw exception:" + _e.Message + ";" + _e.StackTrace);
            }
        }        

        /// <summary>
        /// Parses a literal address, otherwise asks DNS and takes the first address; returns false
        /// for null or empty input, or when lookup throws or returns none.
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
                        IPAddress[] addresses = Dns.GetHostAddresses(ip);
                        ipaddress = addresses[0];
                    }

                    return true;
                }
            }
            catch (Exception _e)
            {
                Console.WriteLine("RTTClient_UDP.GetIPAddress() threw exception:" + _e.Message + ";" + _e.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// True only for strings that parse as an IPv4 or IPv6 address.
        /// </summary>
        private bool isIpAddress(string addr)
        {
            bool result = false;
            IPAddress testAddress;
            if (IPAddress.TryParse(addr, out testAddress))
            {
                switch (testAddress.AddressFamily)
                {
                    case System.Net.Sockets.AddressFamily.InterNetwork:
                        result = true;
                        break;
                    case System.Net.Sockets.AddressFamily.InterNetworkV6:
                        result = true;
                        break;
                    default:
                        result = false;
                        break;
                }
            }
            return result;
        }    
        
        //make milliseconds roundtrip by 'total' times and get the average value
        public void BeginGetAverage(int total, int msTimeout, Action<double, object> completedCallback)
        {
            Task task = new Task((obj) => {
                Stopwatch sw = new Stopwatch();
                long[] numbers = new long[total];
                for (int i = 0; i < total; i++)
                {
                    bool sendSuccess = false;
                    bool recvSuccess = false;
                    try
                    {
                        IPEndPoint staleFrom = null;
                        // Datagrams left from an earlier late reply are drained first so they are
                        // not counted as this round's echo.
                        while (sock.Client.Available > 0)
                        {
                            sock.Receive(ref staleFrom);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    sw.Restart();
                    if (SendEcho())
                    {
                        sendSuccess = true;
                    }

                    if (WaitForEcho(msTimeout))
                    {
                        recvSuccess = true;
                    }
                    sw.Stop();

                    // Converts ticks to milliseconds; with a frequency of 10,000,000, 25,000 ticks
                    // is 2.5 ms.
                    double csec = ((double)sw.ElapsedTicks / System.Diagnostics.Stopwatch.Frequency) * 1000;

                    // A round counts only if the send worked, a reply arrived and the time stayed
                    // under the timeout; otherwise -1 marks it skipped.
                    if (sendSuccess && recvSuccess == true && csec < msTimeout)
                    {
                        numbers[i] = sw.ElapsedTicks;
                    }
                    else
                    {
                        numbers[i] = -1;
                    }
                }

                long averageTick = -1;

                //computing avg
                if (total > 0)
                {
                    int count = 0;
                    // Summed in a BigInteger so many large tick counts cannot overflow before the
                    // division.
                    BigInteger sum = new BigInteger(0);
                    for (int i = 0; i < total; i++)
                    {
                        if (numbers[i] != -1)
                        {
                            sum += numbers[i];
                            count++;
                        }
                    }
                    if (count > 0)
                    {
                        // Integer division of ticks; samples of 20,000 and 40,000 ticks give
                        // 30,000, which is 3 ms at 10,000,000 ticks per second.
                        sum = sum / count;
                        averageTick = (long)sum;
                    }
                }

                // Stays -1 when total is 0 or no round succeeded.
                double returnValue = -1;

                if (averageTick != -1)
                {
                    returnValue = ((double)averageTick / Stopwatch.Frequency) * 1000;
                }

                if (completedCallback != null)
                {
                    completedCallback(returnValue, _token);
                }

            }, null, TaskCreationOptions.LongRunning);
            task.Start();
        }

        private bool SendEcho()
        {
            try
            {
                sock.Client.SendTo(stunrequest, remotehost);
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Poll takes microseconds, hence 1000 times the millisecond timeout; any non-empty
        /// datagram within that time counts, whoever sent it.
        /// </summary>
        private bool WaitForEcho(int msTimeout)
        {
            try
            {
                if (sock.Client.Poll(1000 * msTimeout, System.Net.Sockets.SelectMode.SelectRead) == true)
                {
                    try
                    {
                        byte[] receivebuffer = new byte[50];
                        if (sock.Client.Receive(receivebuffer) > 0)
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
