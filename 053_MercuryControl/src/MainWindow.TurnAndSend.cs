/*
 * Tears down the remote audio link, queues outgoing audio under a lock, sends XML protocol
 * messages through _clientConnection, and ranks TURN servers by measured round-trip time.
 * TerminateAudioConnection disconnects and nulls the shared MercuryAudio._socketUtils, resets UI
 * and state flags, then builds a new UdpUtils on the dispatcher thread. GetTURNServers fetches the
 * server list over HTTP through GetTURNServerConfig or falls back to a cached servers.dat. It
 * probes every server, waits for all probes and fills _sortedServerList keyed by CreatePriority
 * before signalling ServerListWaitHandle. Each Send method fills a message, calls Init, then
 * GetXml, and sends the bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using ZalsaNex;
using System.Management;
using System.Drawing.Imaging;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using ISteth;
using CSConfiguration;
using ObleBex;

namespace MercuryControl
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// All teardown depends on _socketUtils being non-null, so a repeated call only resets Role
        /// to RoleNone at the end.
        /// </summary>
        private void TerminateAudioConnection()
        {
            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.ISTETH, "Entering TerminateAudioConnection()");

            if (MercuryAudio.MercuryAudio._socketUtils != null)
            {
                // The audio connection is disconnected before the socket is closed, and the shared
                // reference is then nulled so later calls see no active connection.
                MercuryAudio.MercuryAudio._socketUtils.DisconnectAudioConnection();
                MercuryAudio.MercuryAudio._socketUtils.CloseSocket();
                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.ISTETH, "TerminateAudioConnection() - deleting _socketUtils");
                MercuryAudio.MercuryAudio._socketUtils = null;

                StopAudioOut();
                MainWin.ClearNoiseShape();

                // The stethoscope source is stopped before its reference is dropped, so no capture
                // keeps running without an owner.
                if (Audio.Steth != null)
                {
                    Audio.Steth.Stop();
                    Audio.Steth = null;
                }


                CSConfig.StateFlags.SendingAudioToRemote = false;
                // Disconnect
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        SetComboBoxIsEnabled(cbAudioInput, true);
                        SetComboBoxIsEnabled(cbAudioOutput, true);
                    }));
                Listening = ListenType.NOT_LISTENING;
                SetLabel(ListenLabel, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-NotListening-Label", "Not Listening."));
                // The status flag must be set before btnRemote_UpdateAudioConnectionStatus runs,
                // so the button reads NotConnected.
                CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.NotConnected;
                btnRemote_UpdateAudioConnectionStatus();

                SetBackgroundToResource(gNoiseBackground, "grayFlat");
                SetGridVisibility(gNoiseGridLines, System.Windows.Visibility.Hidden);
                SetIcons();
                StopAudioOut();
                MainWin.ClearNoiseShape();
                Audio.Mute96K = true;

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        imgRemoteRecord.Visibility = System.Windows.Visibility.Hidden;
                        imgRecord.Visibility = System.Windows.Visibility.Hidden;
                    }));

                int port = 0;

                MercuryAudio.UdpUtils udp;

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                    }));

                // Any exception thrown by the delegate inside Dispatcher.Invoke comes back to this
                // thread, so a failed UdpUtils construction is logged here and is not rethrown.
                try
                {
                    // recreate sockets for next connection
                    bool? EnableTCPTurn = false;

                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        // The new UdpUtils gets empty remote addresses and zero remote ports, so
                        // it is created without a peer.
                        udp = new MercuryAudio.UdpUtils(CRMLogMsg, _localIP, RenviVex.Logger.Instance.log, "", 0, "", 0, ConfigData.Instance.DefeatRollover, port);
                    }));
                }
                catch (Exception e)
                {
                    RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.UI_COMMAND, "UdpUtils create failed - " + e.Message);
                }
            }
            // Runs whether or not a connection existed, so the role is always cleared.
            CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleNone;
        }
        /// <summary>
        /// Returns the text box value as an int, or 0 if the text cannot be converted. For example,
        /// "5060" gives 5060, while "", "abc" or "99999999999" make Convert.ToInt32 throw, and the
        /// result is 0.
        /// </summary>
        int GetRemotePort(System.Windows.Controls.TextBox tb)
        {
            int remotePort = 0;

                        try
                        {
                            remotePort = Convert.ToInt32(GetTextBox(tb));
                        }
                        catch
                        {
                            // leave it at 0
                            remotePort = 0;
                        }
            return remotePort;
        }


        /// <summary>
        /// Only enqueues the packet and does not transmit it. Data is kept only while a destination
        /// endpoint is set; otherwise it is dropped. Every exception is swallowed, so the caller
        /// gets no failure signal.
        /// </summary>
        public void SendToRemoteUdp(byte[] byData)
        {
            bool lockTaken = false;
            try
            {
                // The Enter overload with ref lockTaken lets the finally block release the monitor
                // only if it was actually acquired.
                System.Threading.Monitor.Enter(receiveSyncRoot, ref lockTaken);

                if (MercuryAudio.MercuryAudio._socketUtils._DestinationEndPoint != null)
                {
                    Audio.AudioSendQueue.Enqueue(byData);
                    if (DebugWin != null)
                        DebugWin.SetAudioSendQueueCount(Audio.AudioSendQueue.Count);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(receiveSyncRoot);
            }
        }
        /// <summary>
        /// Serializes an AudioTerminateConnMsg for the given channel type and sends it over
        /// _clientConnection, then clears the role after the send.
        /// </summary>
        void SendUdpTerminateConnMsg(int udpChannelType)
        {
            AudioTerminateConnMsg msg = new AudioTerminateConnMsg();
            msg.Init(ApplicationEndpoint.STETHOCONTROL, ApplicationEndpoint.STETHOCONTROL, udpChannelType);
            byte[] msgData = msg.GetXml();

            _clientConnection.SendToRemote(msgData);

            CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleNone;
        }

        /// <summary>
        /// Returns the first IPv4 address, in AddressList order, of this host's DNS entry. It
        /// returns "" if there is none or if the lookup throws.
        /// </summary>
        string GetRecommendedIp()
        {
            string ip = "";

            // try to get IP
            try
            {
                IPHostEntry host;
                host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (IPAddress ipAddress in host.AddressList)
                {
                    // The string comparison matches AddressFamily.InterNetwork, so IPv6 entries
                    // are skipped.
                    if(ipAddress.AddressFamily.ToString() == "InterNetwork")
                    {
                        ip = ipAddress.ToString();
                        break;
                    }
                }
            }
            catch
            {
                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.UI_COMMAND,"Couldn't get local IP address.");
            }

            return ip;
        }
        /// <summary>
        /// The fields are assigned before Init and GetXml, so the serialized request carries the
        /// callee address, both ports and the connection id.
        /// </summary>
        void SendEnterpriseConnectionReq
            (  string CalleeFQN,
	            string CalleeIp,
	            int CalleeTCPPort, 
	            int CalleeUDPPort,
                string ConnectionId)
        {
            ZalsaNex.EnterpriseConnectionReq msg = new ZalsaNex.EnterpriseConnectionReq();
            msg._calleeFQN = CalleeFQN;
            msg._calleeIp = CalleeIp;
            msg._calleeTCPPort = CalleeTCPPort;
            msg._calleeUDPPort = CalleeUDPPort;
            msg._callConnectionId = ConnectionId;
            msg.Init(ApplicationEndpoint.STETHOCONTROL, ApplicationEndpoint.STETHOCONTROL, CapSureRemoteCmdResult.NoStatus);
            byte[] msgData = msg.GetXml();

            _clientConnection.SendToRemote(msgData);

        }

        /// <summary>
        /// Sends a generic state-change notice: MsgId picks the change, and the three strings
        /// travel unchanged as its parameters.
        /// </summary>
        void SendMercuryStateChangeNotif(int MsgId, string str1, string str2, string str3)
        {
            ZalsaNex.MercuryStateChangeNotif msg = new ZalsaNex.MercuryStateChangeNotif();
            msg._stateChangeId = MsgId;
            msg._param1 = str1;
            msg._param2 = str2;
            msg._param3 = str3;
            msg.Init(ApplicationEndpoint.STETHOCONTROL, ApplicationEndpoint.STETHOCONTROL, CapSureRemoteCmdResult.NoStatus);
            byte[] msgData = msg.GetXml();

            _clientConnection.SendToRemote(msgData);
        }
        /// <summary>
        /// Unlike the other senders, this request is addressed to STETHOSCOPE and Init gets no
        /// status argument.
        /// </summary>
        void SendGetLocalizedLangReq()
        {
            GetLocalizedLangReq msg = new GetLocalizedLangReq();
            msg.Init(ApplicationEndpoint.STETHOCONTROL, ApplicationEndpoint.STETHOSCOPE);
            byte[] msgData = msg.GetXml();

            _clientConnection.SendToRemote(msgData);
        }
        /// <summary>
        /// Performs a GET on TURNServerRequest and returns the UTF-8 body. It returns "" on a
        /// non-200 status or any exception. A proxy is used only when proxyIP is non-empty and
        /// proxyPort is at least 0. Otherwise req.Proxy is null and the request goes direct,
        /// bypassing any system proxy.
        /// </summary>
        string GetTURNServerConfig(string proxyIP = null, int proxyPort = -1)
        {
            HttpWebRequest req = null;
            HttpWebResponse rsp = null;
            string result = "";

            try
            {
                WebProxy proxy = null;
                if (!string.IsNullOrEmpty(proxyIP) && (proxyPort >= 0))
                    proxy = new WebProxy("http://" + proxyIP + ":" + proxyPort);

                req = (HttpWebRequest)WebRequest.Create(TURNServerRequest);
                req.Method = "GET";
                req.ContentType = "application/json; charset=utf-8";
                req.Proxy = proxy;
                req.Timeout = 8000; // 8 seconds

                // HttpWebRequest throws WebException for error statuses, so the else branch only
                // sees non-error codes other than 200.
                using (rsp = (HttpWebResponse)req.GetResponse())
                {
                    if (rsp.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream s = rsp.GetResponseStream())
                        {
                            using (var reader = new StreamReader(s, System.Text.Encoding.UTF8))
                            {
                                result = reader.ReadToEnd();
                            }
                        }
                    }
                    else
                    {
                        Console.WriteLine("GetServerConfig() - Response Failed To Receive");
                    }
                }
            }
            catch (WebException exception)
            {
                if(req != null)
                    req.Abort();
                // TargetSite names the method that threw, which tells a receive failure apart from
                // a send failure.
                if (exception.TargetSite.Name.CompareTo("GetResponse") == 0)
                {
                    Console.WriteLine("GetServerConfig() threw WebException - Response Failed To Receive");
                }
                else if (exception.TargetSite.Name.CompareTo("GetRequestStream") == 0)
                {
                    Console.WriteLine("GetServerConfig() threw WebException - Request Failed To Send");
                }
                else
                {
                    Console.WriteLine("GetServerConfig() threw WebException:" + exception.Message + ";" + exception.StackTrace);
                }
            }
            catch (Exception e)
            {
                if(req != null)
                    req.Abort();
                Console.WriteLine("GetServerConfig() threw exception:" + e.Message + ";" + e.StackTrace);
            }
            finally
            {
                if (rsp != null)
                    rsp.Close();
                req = null;
            }

            return result;
        }
        /// <summary>
        /// Blocks until every probe has reported. Discovery overwrites servers.dat only when a
        /// fetch returns data; otherwise the cached file is used. If neither source yields text,
        /// the list stays empty, GotTURNServers is left unchanged and ServerListWaitHandle is not
        /// set.
        /// </summary>
        void GetTURNServers()
        {
            string servers;
            TimeSpan tStart = DateTime.Now.TimeOfDay;

            // Cleared first so a failed lookup leaves an empty list rather than stale entries.
            _sortedServerList.Clear();

            ConfigData config = ConfigData.Instance;

            servers = "";
            string filename = config.GetDir() + @"\servers.dat";
            if (CSConfig.StateFlags.TURNDiscovery)
            {
                if (config.UseProxy)
                    servers = GetTURNServerConfig(config.ProxyIP, config.ProxyPort);
                else
                    servers = GetTURNServerConfig();

                if (servers != "")
                {
                    //  Write it out to disk
                    File.WriteAllText(filename, servers);
                }
            }
            if (servers == "")
            {
                if (File.Exists(filename))
                {
                    //  No returned file, so get from disk
                    servers = File.ReadAllText(filename);
                }
            }
            if (servers == "")
            {
                RenviVex.Logger.Instance.log(default(RenviVex.LogMsgSource), "!!!! Couldn't get servers.");
            }
            else
            {
                dynamic resultObject = JsonConvert.DeserializeObject(servers);
                // The JSON must contain a regions array whose entries hold servers; Region and
                // Server are filled by ToObject.
                List<Region> regions = resultObject.regions.ToObject<List<Region>>();

                // The callback receives the measured rtt and the Server passed as token. An rtt of
                // -1 marks a failed probe and leaves its priority unset. Setting completedEvent is
                // required on every path, or the wait loop below would block.
                Action<double, object> action =
                    (rtt, token) =>
                    {
                        Server s = (Server)token;
                        s.rtt = rtt;
                        if (s.rtt != -1)
                            s.priority = CreatePriority(rtt, 1000, s.type);
                        s.completedEvent.Set();
                    };
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // kick off RTT requests for all servers
                foreach (Region r in regions)
                {
                    foreach (Server s in r.servers)
                    {
                        // Each server gets its own unsignalled event before its probe starts, so
                        // the callback always has an event to set.
                        s.completedEvent = new ManualResetEvent(false);
                        if (s.type.ToLower().Equals("udp"))
                        {
                            TeldaVik.UDP.Clients.UDPClient_RTT_TURN client1 =
                                new TeldaVik.UDP.Clients.UDPClient_RTT_TURN(s.ip, s.port, s);
                            // Every probe is started in this loop and only awaited in the next, so
                            // the probes are not run one after another.
                            client1.BeginGetAverage(1, 1000, action);
                        }
                        else
                        {
                            TeldaVik.TCP.Clients.TCPClient_RTT_TURN client2 = null;
                            if (config.UseProxy)
                            {
                                client2 = new TeldaVik.TCP.Clients.TCPClient_RTT_TURN(s.ip, s.port, s);
                                client2.Proxy = new TeldaVik.TCP.Clients.HTTPProxy(config.ProxyIP, config.ProxyPort);
                            }
                            else
                            {
                                client2 = new TeldaVik.TCP.Clients.TCPClient_RTT_TURN(s.ip, s.port, s);
                            }
                            client2.BeginGetAverage(1, 1000, action);
                        }
                    }
                }
                foreach (Region r in regions)
                {
                    foreach (Server s in r.servers)
                    {
                        // WaitOne has no timeout, so a probe that never calls back stalls
                        // discovery.
                        s.completedEvent.WaitOne();
                        RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.ISTETH, "rtt " + s.name + " " + s.ip + " " + s.port.ToString() + string.Format("  {0:R}", s.rtt));
                        if (s.rtt != -1)
                        {
                            // Only servers with a measured rtt are added, keyed by priority.
                            _sortedServerList.Add(s.priority, s);
                        }
                    }
                }
                sw.Stop();
                // Signalled only after the list is complete, so waiters never see a partial list.
                ServerListWaitHandle.Set();
                foreach (KeyValuePair<uint, Server> k in _sortedServerList)
                {
                    string strServer = k.Value.name + " " + k.Value.type;
                    // Update UI
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(
                            delegate()
                            {
                            }
                        )
                    );
                }
                CSConfiguration.CSConfig.StateFlags.GotTURNServers = true;
                btnRemote_UpdateAudioConnectionStatus();
                TimeSpan tEnd = DateTime.Now.TimeOfDay;
                TimeSpan diffTime = tEnd.Subtract(tStart);
                RenviVex.Logger.Instance.log("GetTURNServers() - time: " + ((long)diffTime.TotalMilliseconds).ToString());
            }
        }

        /// <summary>
        /// Packs a 32-bit priority where a higher value is better. Bits 24-31 hold the type
        /// preference (10 for UDP, 0 otherwise), so UDP outranks TCP. Bits 8-23 hold a server
        /// preference that falls as rtt approaches maxRTT, and bits 0-7 hold a fixed 255. For
        /// example, rtt 250 with maxRTT 1000 gives 65535-16383=49152 (0xC000), and the priority is
        /// 0x0AC000FF.
        /// </summary>
        static uint CreatePriority(double rtt, int maxRTT, string type)
        {
            uint priority = 0;
            byte nLocalPreference = 255;
            byte typePreference = 0;
            if (type.ToLower().Equals("udp"))
                typePreference = 10;
            double normalizedRTT = rtt / maxRTT;
            ushort nServerPreference = (ushort)(65535 - (ushort)(65535 * normalizedRTT));
            priority = typePreference;
            priority <<= 16;
            priority |= nServerPreference;
            priority <<= 8;
            priority |= nLocalPreference;
            return priority;
        }
        /// <summary>
        /// Combines two priorities into one 64-bit value. The smaller one fills the high 32 bits,
        /// the larger one shifted left by one fills the low bits, and bit 0 is set when G exceeds
        /// D. For example, G=5 and D=3 give (3&lt;&lt;32)|10|1 = 0x30000000B.
        /// </summary>
        static ulong CreatePairPriority(uint G, uint D)
        {
            ulong pairPriority = 0;
            uint min = Math.Min(G, D);
            uint max = Math.Max(G, D);
            bool bG = G > D;
            pairPriority = min;
            pairPriority <<= 32;
            pairPriority |= max << 1;
            if (bG)
                pairPriority |= 0x00000001;

            return pairPriority;
        }

        /// <summary>
        /// Does not return the version; it only logs it, and the result stays in OtherSideVersion.
        /// Clearing _otherSideServerList means a list from an earlier peer cannot be used while the
        /// new request is pending.
        /// </summary>
        public void GetOtherSideVersionNumber()
        {
            string version = "";
            // Cleared before the request so that a version or list from an earlier peer is not reused.
            OtherSideVersion = "";
            _otherSideServerList = null;

            _clientConnection.SendGetClearStethVersionReq();

            // Blocks the calling thread for up to 8 × 500 ms = 4 s, until the answer has set OtherSideVersion.
            for (int i = 0; i < 8; i++)
            {
                Thread.Sleep(500);
                // An empty string means no reply has arrived yet, so polling continues until the
                // eighth try.
                version = OtherSideVersion;
                if (version != "")
                {
                    break;
                }
            }
            if (version == "")
            {
                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.ISTETH, "Couldn't get other side version.");
            }
            else
            {
                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.ISTETH, "Other side version: " + version);
            }
        }
    }
}
