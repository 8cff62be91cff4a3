/*
 * Relays UDP datagrams between two endpoints that share a link key. Clients are registered with
 * AddClient; once both slots are filled, RouteBuffer forwards each datagram from one registered
 * endpoint to the other through the socket given to SetListeningSocket. A failure while routing
 * destroys the link, which reports its key and endpoints to a removal callback once.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Collections.Concurrent;

namespace TURNServer
{
    class SimpleUdpLink<TKey> : IUDPLink<TKey>
    {
        #region Properties

        /// <summary>
        /// Two slots, one per peer; _epToClient maps an "address:port" string back to the slot
        /// index.
        /// </summary>
        private volatile IPEndPoint[] clients;
        private ConcurrentDictionary<string, int> _epToClient;
        private volatile bool route;
        private int totalClients;

        private Action<TKey, IPEndPoint[]> removeLinkCallback;

        private object innerLock;

        private volatile bool destroyed;
        #endregion Properties

        #region Methods

        /// <summary>
        /// Static, so it is shared by every SimpleUdpLink: the last socket passed to
        /// SetListeningSocket on any instance is the one all links send through.
        /// </summary>
        private static Socket m_sendingSocket;

        public DateTime LastRoute { get; set; }

        public TKey Key {get;set;}
        
        public SimpleUdpLink()
        {
            route = false;
            totalClients = 0;
            clients = new IPEndPoint[2];
            clients[0] = null;
            clients[1] = null;
            _epToClient = new ConcurrentDictionary<string, int>();
            innerLock = new object();
            destroyed = false;

            LastRoute = DateTime.Now;
        }

        public void SetListeningSocket(ref Socket listeningSocket)
        {
            m_sendingSocket = listeningSocket;
        }

        /// <summary>
        /// Fills the first empty slot and returns false when both are taken; adding the second
        /// client switches routing on.
        /// </summary>
        public bool AddClient(ref IPEndPoint client)
        {
            bool added = false;

            for (int i = 0; i < clients.Length; i++)
            {
                if (clients[i] == null)
                {
                    added = true;
                    clients[i] = client;
                    string key = client.Address + ":" + client.Port;
                    _epToClient.TryAdd(key, i);
                    totalClients++;

                    if (totalClients == 2)
                        route = true;

                    break;
                }
            }
            return added;
        }

        public void SetRemoveLinkCallback(Action<TKey, IPEndPoint[]> callback)
        {
            removeLinkCallback = callback;
        }

        /// <summary>
        /// LastRoute is refreshed on every call, even when nothing is sent. Example: a datagram
        /// from the endpoint in slot 0 gives (0 + 1) % 2 = 1 and goes to slot 1, while slot 1 maps
        /// back to 0; an unregistered sender is dropped and false is returned.
        /// </summary>
        public bool RouteBuffer(byte[] buffer,
                                int offset,
                                int size,
                                IPEndPoint sender)
        {
            bool routed = false;
            try
            {
                LastRoute = DateTime.Now;
                if (route)
                {
                    // These reads need buffer indices offset and offset+1 to exist; otherwise the
                    // indexing throws and the catch destroys the link.
                    string head1 = buffer[offset].ToString("X2");
                    string head2 = buffer[offset+1].ToString("X2");
                    Console.WriteLine("ROUTED - head:" + head1 + head2 + ", SIZE:" + size);
                    string key = sender.Address + ":" + sender.Port;
                    int index = 0;
                    if (_epToClient.TryGetValue(key, out index))
                    {
                        // other client
                        int otherclient = (index + 1) % 2;
                        m_sendingSocket.SendTo(
                                buffer,
                                offset,
                                size,
                                SocketFlags.None,
                                clients[otherclient]);

                        routed = true;
                    }
                    
                }
            }
            catch (Exception e)
            {
                LogWrapper.Instance.log(RenviVex.LogMsgSource.MAIN_APP, "RouteBuffer() threw exception:" + e.Message + ";" + e.StackTrace);
                Destroy();
            }
            
            return routed;
        }

        /// <summary>
        /// The lock and the destroyed flag make the callback run at most once even if several
        /// threads fail together; clearing route stops further forwarding.
        /// </summary>
        public void Destroy()
        {
            lock (innerLock)
            {
                if (!destroyed)
                {
                    destroyed = true;
                    route = false;
                    if (removeLinkCallback != null)
                        removeLinkCallback(Key, clients);
                }
            }
        }



        #endregion Methods
    }
}
