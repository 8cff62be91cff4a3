/*
 * Checks whether a STUN/TURN server answers over UDP. The constructor takes the host and port from
 * a three-part, colon-separated URL. Test resolves the host, opens a UDP socket on an ephemeral
 * local port, and starts a long-running task that sends one 20-byte STUN Binding request and polls
 * for a reply. The task reports Success, Fail or Inconclusive through a callback that sets the
 * event Test waits on. The socket and remote endpoint are fields shared by Test and the background
 * task, so Test must set both before the task starts.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Threading;

using TeldaVik.TCP.Clients;

using SellaLin.Utilities;

namespace SellaLin.ServerTests
{
    class ServerTest_WebRTC_UDPTURN : IServerTest
    {
        public Action<string> LogMethod
        {
            get;
            set;
        }

        public CustomListItem UIElement
        {
            get;
            set;
        }

        /// <summary>
        /// Created anew on each Test call. The background task sends and receives on it, and
        /// Disconnect closes it to end a wait that outlasted the timeout.
        /// </summary>
        private UdpClient sock;
        private IPEndPoint remotehost;
        public int ID
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public string IP
        {
            get;
            set;
        }

        public int Port
        {
            get;
            set;
        }

        /// <summary>
        /// Expects exactly three parts: for example, "turn:stunhost:3478" gives IP "stunhost" and
        /// Port 3478. Any other count, such as a bare host or an IPv6 literal with its own colons,
        /// leaves IP null and Port 0. A non-numeric port makes int.Parse throw here, out of the
        /// constructor.
        /// </summary>
        public ServerTest_WebRTC_UDPTURN(int id, string title, string url)
        {
            this.ID = id;
            this.Title = title;
            string[] urlSplit = url.Split(new char[] { ':' });
            if (urlSplit.Length == 3)
            {
                IP = urlSplit[1];
                Port = int.Parse(urlSplit[2]);
            }
        }

        /// <summary>
        /// Returns the callback's result, or Fail when no result arrives within timeout, or
        /// Inconclusive when setup throws, for instance when the host cannot be resolved and the
        /// endpoint cannot be built.
        /// </summary>
        public AsyncConnectionResult Test(HTTPProxy proxy, int timeout)
        {
            using (var connectionResultEvent = new ManualResetEvent(false))
            {
                AsyncConnectionResult result = AsyncConnectionResult.Inconclusive;

                try
                {
                    IPAddress ipaddress = null;
                    this.GetIPAddress(IP, out ipaddress);

                    // create a temporary udp connection to the ip:port
                    this.sock = new UdpClient(new IPEndPoint(IPAddress.Parse("0.0.0.0"), 0));
                    this.remotehost = new IPEndPoint(ipaddress, Port);

                    SendSTUNRequest(timeout, (r) =>
                    {
                        result = r;
                        connectionResultEvent.Set();
                    });

                    // On timeout the socket is closed so the blocked poll or receive in the task
                    // ends and its callback still sets the event. The untimed second wait then
                    // ensures the callback has run before result is overwritten with Fail and the
                    // event is disposed.
                    if (!connectionResultEvent.WaitOne(timeout))
                    {
                        Disconnect();
                        connectionResultEvent.WaitOne();

                        result = AsyncConnectionResult.Fail;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ServerTest_WebRTC_UDPTURN() threw exception:" + ex.Message + ";" + ex.StackTrace);
                }

                return result;
            }
        }

        /// <summary>
        /// Literal IPv4 or IPv6 strings are parsed directly, and anything else goes through DNS,
        /// taking the first returned address. A lookup failure or an empty address list throws
        /// inside the try, is logged, and leaves ipaddress null with a false result.
        /// </summary>
        private bool GetIPAddress(string ip, out IPAddress ipaddress)
        {
            ipaddress = null;

            try
            {
                if (!String.IsNullOrEmpty(ip))
                {
                    if (isIpAddress(ip))
                    {
                        ipaddress = IPAddress.Parse(ip);
                    }
                    else
                    {
                        IPAddress[] ipAddrs = Dns.GetHostAddresses(ip);
                        ipaddress = ipAddrs[0];
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ServerTest_WebRTC_UDPTURN.GetIPAddress() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }

            return false;
        }

        private bool isIpAddress(string addr)
        {
            bool isIP = false;
            IPAddress ipaddr;
            if (System.Net.IPAddress.TryParse(addr, out ipaddr))
            {
                switch (ipaddr.AddressFamily)
                {
                    case System.Net.Sockets.AddressFamily.InterNetwork:
                        // we have IPv4
                        isIP = true;
                        break;
                    case System.Net.Sockets.AddressFamily.InterNetworkV6:
                        // we have IPv6
                        isIP = true;
                        break;
                    default:
                        isIP = false;
                        break;
                }
            }

            return isIP;
        }

        /// <summary>
        /// The callback runs on the task's thread, not the caller's. LongRunning asks the scheduler
        /// for a dedicated thread so the blocking poll does not hold a pool worker.
        /// </summary>
        private void SendSTUNRequest(int msTimeout, Action<AsyncConnectionResult> completedCallback)
        {
            // create a long running task to block the socket
            Action<object> messageLoop = (obj) =>
            {
                AsyncConnectionResult result = AsyncConnectionResult.Inconclusive;

                // send the binding request
                byte[] data = this.GenerateSTUNRequest();
                SendMessage(data);

                // wait for a response
                result = this.WaitForResponse(msTimeout);

                if (completedCallback != null)
                {
                    completedCallback(result);
                }
            };

            var newTask = new Task(messageLoop, null, TaskCreationOptions.LongRunning);
            newTask.Start();
        }

        private void Disconnect()
        {
            try
            {
                sock.Close();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Send errors are swallowed, so a failed send shows up later as a poll that sees no data,
        /// which yields Fail.
        /// </summary>
        private void SendMessage(byte[] message)
        {
            try
            {
                sock.Client.SendTo(message, this.remotehost);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// No datagram within the timeout is Fail, a poll error is Inconclusive, and a received
        /// datagram is judged by its header.
        /// </summary>
        private AsyncConnectionResult WaitForResponse(int msTimeout)
        {
            bool hasData = false;
            try
            {
                // Poll takes microseconds, so the millisecond timeout is multiplied by 1000; for
                // example, 3000 ms becomes 3,000,000 µs.
                hasData = sock.Client.Poll(1000 * msTimeout, SelectMode.SelectRead);
            }
            catch (Exception)
            {
                return AsyncConnectionResult.Inconclusive;
            }

            // wait till we have enough data to decode the final message
            if (hasData)
            {
                int numDataAvailable = 0;
                try
                {
                    byte[] recData = new byte[500];
                    numDataAvailable = sock.Client.Receive(recData);

                    // 20 bytes is the STUN header size. Shorter datagrams, or a receive that
                    // throws, fall through to Inconclusive.
                    if (numDataAvailable >= 20)
                    {
                        // compare the response values
                        short msgType = GetInt16FromByteArr_BE(recData, 0);

                        // 0x0101 is the STUN Binding success response type; any other type, such
                        // as an error response, counts as Inconclusive.
                        if (msgType == 0x101)
                        {
                            return AsyncConnectionResult.Success;
                        }

                        return AsyncConnectionResult.Inconclusive;
                    }
                }
                catch (Exception) { }
            }
            else
            {
                return AsyncConnectionResult.Fail;
            }

            return AsyncConnectionResult.Inconclusive;
        }

        /// <summary>
        /// Builds only the 20-byte STUN header with no attributes: type at bytes 0-1, length at
        /// 2-3, magic cookie at 4-7 and the random transaction ID at 8-19.
        /// </summary>
        private byte[] GenerateSTUNRequest()
        {
            byte[] bytes = new byte[20];

            // Binding request type == 0x0001
            bytes[0] = 0x00;
            bytes[1] = 0x01;

            // Message Length == 0x0000 (no additional attributes)
            bytes[2] = 0x00;
            bytes[3] = 0x00;

            // Magic Cookie == 0x2112A442
            InsertIntInByteArr_BE(bytes, 0x2112A442, 4);

            // Transaction ID == Random 96-bit identifier (12bytes)
            byte[] transactionID = SellaLin.Utilities.RNG.Next(12);
            for (int i = 0; i < transactionID.Length; i++)
            {
                bytes[8 + i] = transactionID[i];
            }

            return bytes;
        }

        /// <summary>
        /// Utility method to write an int into a byte array in big-endian order.
        /// </summary>
        private static void InsertIntInByteArr_BE(byte[] bArr, int value, int arrOffset)
        {
            if (bArr == null || bArr.Length < (arrOffset + 4))
            {
                throw new IndexOutOfRangeException("Byte array range exceeded");
            }

            // Most significant byte goes first: 0x2112A442 at offset 4 yields 0x21, 0x12, 0xA4,
            // 0x42 at indexes 4 to 7. The top byte is masked as a long so the shift yields just
            // bits 24-31.
            bArr[arrOffset + 3] = (byte)((value & 0xFF));
            bArr[arrOffset + 2] = (byte)((value & 0xFF00) >> 8);
            bArr[arrOffset + 1] = (byte)((value & 0xFF0000) >> 16);
            bArr[arrOffset + 0] = (byte)((value & 0xFF000000L) >> 24);
        }

        /// <summary>
        /// Combines a high byte and a low byte into a 16-bit value; for example, 0x01 then 0x01
        /// gives 0x0101. The range check throws when fewer than arrOffset + 2 bytes exist.
        /// </summary>
        private static short GetInt16FromByteArr_BE(byte[] bArr, int arrOffset)
        {
            ushort res = 0;
            if (bArr == null || bArr.Length < (arrOffset + 2))
            {
                throw new IndexOutOfRangeException("Byte array range exceeded");
            }

            res = (ushort)bArr[0];
            res <<= 8;
            res |= (ushort)bArr[1];
            return (short)res;
        }

        private void Log(string msg)
        {
            if (this.LogMethod != null)
            {
                this.LogMethod("ServerTest_WebRTC_UDPTURN." + msg);
            }
        }
    }
}
