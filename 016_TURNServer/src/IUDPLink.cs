using System;
using System.Net;
using System.Net.Sockets;

namespace TURNServer
{
    /// <summary>
    /// A UDP link joining the endpoints that sent the same link key (SimpleUdpLink).
    /// </summary>
    interface IUDPLink<TKey>
    {
        DateTime LastRoute { get; set; }
        TKey Key { get; set; }
        void SetListeningSocket(ref Socket listeningSocket);
        bool AddClient(ref IPEndPoint client);
        void SetRemoveLinkCallback(Action<TKey, IPEndPoint[]> callback);
        bool RouteBuffer(byte[] buffer, int offset, int size, IPEndPoint sender);
        void Destroy();
    }
}
