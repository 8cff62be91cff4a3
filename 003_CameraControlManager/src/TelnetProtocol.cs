/*
 * Implements a minimal Telnet client over TcpClient. Connect opens the socket, starts a background
 * reader and waits up to five seconds for the login exchange. The reader polls for data, strips
 * Telnet negotiation bytes out of the text and answers them, replies to "login:" and "password:"
 * prompts with the given credentials, and hands each text chunk to the read callback. Writes from
 * the reader and from SendCommand both go through WriteStream, which serializes them under
 * stream_lock, and IsConnected stays false while a connect is in progress.
 */
using RenviVex;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CameraControlManager
{
    class TelnetProtocol : IProtocol
    {
        private TcpClient client;
        private NetworkStream stream;
        private object stream_lock;

        /// <summary>
        /// Set by the reader right after it sends the password, and Connect waits on it; as an
        /// AutoResetEvent it resets itself when that wait is released.
        /// </summary>
        private AutoResetEvent authEvent;

        private bool _isconnecting;
        private Object _isconn_lock;

        #region Telnet commands 

        /// <summary>
        /// These are Telnet protocol values (RFC 854 and 855): 255 starts a command, 251 to 254 are
        /// the option verbs, 250 and 240 bracket a subnegotiation, and option 3 is
        /// suppress-go-ahead.
        /// </summary>
        private const byte IAC = 255; // Interrupt as Command

        private const byte WILL = 251;
        private const byte WONT = 252;
        private const byte DO = 253;
        private const byte DONT = 254;

        // Special options
        private const byte SB = 250; // subnegotiation of any option 
        private const byte SE = 240;

        // Option codes
        private const byte SGA = 3;

        #endregion

        public Action<string> readAction;

        private Boolean IsConnecting {
            get {
                lock (_isconn_lock)
                {
                    return _isconnecting;
                }
            }
            set {
                lock (_isconn_lock)
                {
                    _isconnecting = value;
                }
            }
        }

        public TelnetProtocol()
        {
            this.stream_lock = new object() ;
            this.authEvent = new AutoResetEvent(false);

            _isconnecting = false;
            _isconn_lock = new Object();
        }

        public Boolean IsConnected
        {
            get {
                // Reporting false during Connect keeps callers from sending commands before the
                // login exchange; client.Connected reflects the last socket operation, not a fresh
                // check.
                return (client != null) && (!IsConnecting) && client.Connected;
            }
        }

        public void SetReadAction(Action<string> act)
        {
            this.readAction = act;
        }

        private Boolean SetIsConnecting()
        {
            lock (_isconn_lock)
            {
                if (!_isconnecting)
                {
                    _isconnecting = true;
                    return true;
                }

                return false;
            }
        }

        public void Connect(string ip, int port, string username, string password)
        {
            // A call made while another connect is running returns at once without connecting.
            if (SetIsConnecting())
            {
                try
                {
                client = new TcpClient();
                // Throws when the host can't be reached; the finally still clears the flag, and
                // the exception passes to the caller.
                client.Connect(ip, port);
                stream = client.GetStream();

                Thread read_t = new Thread(new ThreadStart(() => { ReadStream(username, password); }));
                read_t.Name = "Telnet ReadStream Thread";
                read_t.IsBackground = true;
                read_t.Start();

                // Returns once the password has been sent or after 5000 ms, whichever comes first;
                // a timeout is not reported, so the caller can't tell whether login happened.
                authEvent.WaitOne(5000);
                }
                finally
                {
                    IsConnecting = false;
                }
            }
        }

        public void Disconnect()
        {
            // After this, the reader's next call on the null client throws, which ends that thread
            // through its catch.
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
            if (client != null)
            {
                client.Close();
                client = null;
            }
        }

        public void SendCommand(string cmd)
        {
            // Telnet sends a bare carriage return as CR followed by NUL, and Encoding.ASCII turns
            // non-ASCII characters into '?'.
            string command = cmd + "\r" + "\0"; // proper cli format
            Byte[] data = Encoding.ASCII.GetBytes(command);
            WriteStream(data);
        }

        private void ReadStream(string username, string password)
        {
            try
            {
                while (true)
                {
                    // Polls every 500 ms because ParseStream reads only the bytes already reported
                    // as available.
                    if (client.Available == 0)
                    {
                        Thread.Sleep(500);
                        continue;
                    }

                    StringBuilder result = ParseStream(); 

                    // Prompts are matched on a lowercased copy, so "Login:" and "PASSWORD:" also
                    // match, while the callback still gets the original text.
                    string str = result.ToString().ToLower();
                    if (str.Contains("login:"))
                    {
                        SendCommand(username);
                    }
                    else if (str.Contains("password:"))
                    {
                        SendCommand(password);

                        // Signalled only after the password is sent, so Connect's wait covers the
                        // whole login.
                        authEvent.Set();
                    }

                    if (readAction != null)
                    {
                        readAction(result.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                RenviVex.Logger.Instance.log(LogMsgSource.ERROR, 
                    "TelnetProtocol - ReadStream() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }
        }

        // This function parses the input stream and handles telnet commands

        private StringBuilder ParseStream()
        {
            StringBuilder result = new StringBuilder();
            // Reads only what has already arrived, so a returned chunk may end partway through a
            // line or a prompt.
            while (client.Available > 0)
            {
                Byte b = (byte)stream.ReadByte();
                if (b == IAC) // Start of Telnet command
                {
                    Byte nextByte = (byte)stream.ReadByte();

                    Byte[] response = null;
                    // A subnegotiation is read and discarded byte by byte up to SE, with no reply.
                    if (nextByte == SB)
                    {
                        Byte skipByte = (byte)stream.ReadByte();

                        while (skipByte != SE) { skipByte = (byte)stream.ReadByte(); }
                    }
                    else
                    {
                        Byte subByte = (byte)stream.ReadByte();

                        // Suppress-go-ahead is accepted in both directions. For example, IAC DO
                        // SGA (255 253 3) gets IAC WILL SGA (255 251 3) back, and any other verb
                        // with SGA gets IAC DO SGA (255 253 3).
                        if (subByte == SGA)
                        {
                            // Must confirm SGA with Do/Dont commands
                            if (nextByte == DO)
                            {
                                response = new byte[] { IAC, WILL, subByte };
                            }
                            else
                            {
                                response = new byte[] { IAC, DO, subByte };
                            }
                        }
                        else if (nextByte == WILL)
                        {
                            // Every option other than SGA is refused: WILL or WONT gets DONT, and
                            // DO or DONT gets WONT. For example, 255 251 24 gets 255 254 24.
                            response = new byte[] { IAC, DONT, subByte };
                        }
                        else if (nextByte == WONT)
                        {
                            response = new byte[] { IAC, DONT, subByte };
                        }
                        else if (nextByte == DO)
                        {
                            response = new byte[] { IAC, WONT, subByte };
                        }
                        else if (nextByte == DONT)
                        {
                            response = new byte[] { IAC, WONT, subByte };
                        }
                    }

                    // Response generated, so send out
                    if (response != null)
                    {
                        WriteStream(response);
                    }
                }
                else // Normal text
                {
                    // Each byte becomes one char by its numeric value, so bytes above 127 appear
                    // as Latin-1 characters.
                    result.Append((char)b);
                }
            }
            return result;          
        }
        // This function writes bytes to the remote end
        private void WriteStream(byte[] cmd)
        {
            // The lock serializes writes from the reader thread (negotiation replies and
            // credentials) and from callers of SendCommand so their bytes don't interleave; write
            // failures are logged and not rethrown.
            lock (stream_lock)
            {
                try
                {
                    if (stream != null)
                    {
                        stream.Write(cmd, 0, cmd.Length);
                    }
                }
                catch (Exception ex)
                {
                    RenviVex.Logger.Instance.log(LogMsgSource.ERROR,
                        "TelnetProtocol - WriteStream() threw exception:" + ex.Message + ";" + ex.StackTrace);
                }
            }
        }

    }
}
