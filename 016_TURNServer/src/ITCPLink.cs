using System;
using System.Net.Sockets;

namespace TURNServer
{
    /// <summary>
    /// A TCP link joining the clients that presented the same link key (SimpleTCPLink2).
    /// </summary>
    interface ITCPLink<TKey>
    {
        DateTime LastRoute { get; set; }
        TKey Key { get; set; }
        bool AddClient(ref SocketAsyncEventArgs client);
        void SetRemoveLinkCallback(Action<TKey, SocketAsyncEventArgs[]> callback);
        bool RouteBuffer(IntPtr senderSocketHandle, byte[] data, int offset, int size);
        void Destroy();
    }
}
