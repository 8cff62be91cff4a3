/*
 * Pairs two accepted TCP socket event args so that bytes received on one socket are sent out on
 * the other. AddClient fills the two slots under innerLock and turns routing on once both are
 * taken. RouteBuffer then forwards each buffer to whichever slot is not the sender and stamps
 * LastRoute. Destroy, called directly or after a send throws, marks the link dead, stops routing
 * and hands the key and both slots to the callback set through SetRemoveLinkCallback; if no
 * callback is set, the removal is not reported.
 */
using System;
using System.Net.Sockets;
using System.Threading;
namespace TURNServer
{
    class SimpleTCPLink2<TKey> : ITCPLink<TKey>
    {
        #region Members

        #region interface required members
        /// <summary>
        /// Used to store the link Key for a mapping object, by storing
        /// a link key, we only ever need one more lookup as needed to map
        /// the link to something else.
        /// </summary>
        public DateTime LastRoute { get; set; }
        public TKey Key { get; set; }
        #endregion interface required members

        /// <summary>
        /// Fixed at two slots; a null entry is a free slot, and this same array is what Destroy
        /// passes to the remove callback.
        /// </summary>
        volatile private SocketAsyncEventArgs[] clients;
        /// <summary>
        /// Set true only when both slots are filled and back to false by Destroy; RouteBuffer
        /// checks it without taking the lock.
        /// </summary>
        volatile private bool route;
        private int totalClients;
        private Action<TKey, SocketAsyncEventArgs[]> removeLinkCallback;
        private Object innerLock;
        /// <summary>
        /// Once true, AddClient refuses new clients and later Destroy calls do nothing, so the
        /// remove callback fires at most once.
        /// </summary>
        volatile private bool destroyed;
        #endregion Members

        #region Constructors
        public SimpleTCPLink2()
        {
            this.route = false;
            this.totalClients = 0;
            this.clients = new SocketAsyncEventArgs[2];
            this.clients[0] = null;
            this.clients[1] = null;
            this.innerLock = new Object();
            this.destroyed = false;
            this.LastRoute = DateTime.Now;
        }
        #endregion Constructors

        #region Member Methods
        /// <summary>
        /// Takes the first null slot under the lock and returns false when the link is destroyed or
        /// both slots are already taken. Example: the first call fills slot 0 (total 1), and the
        /// second fills slot 1 (total 2, equal to the length), which enables routing.
        /// </summary>
        public bool AddClient(ref SocketAsyncEventArgs client) 
        {
            bool retVal = false;
            int i;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.innerLock, ref lockTaken);
                if (!this.destroyed)
                {
                    for (i = 0; i < this.clients.Length; i++)
                    {
                        if (this.clients[i] == null)
                        {
                            retVal = true;
                            this.clients[i] = client;
                            this.totalClients++;
                            if (this.totalClients == this.clients.Length)
                            {
                                this.route = true;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.innerLock);
                }
            }

            return retVal;
        }

        public void SetRemoveLinkCallback(Action<TKey, SocketAsyncEventArgs[]> callback)
        {
            this.removeLinkCallback = callback;
        }

        public bool RouteBuffer(IntPtr senderSocketHandle, byte[] data, int offset, int size)
        {

            bool retVal = false;

            try
            {
                // Stamped before the route check, so traffic that arrives before the peer joins
                // still counts as activity.
                this.LastRoute = DateTime.Now;
                if (this.route)
                {
                    int i = 0;
                    // Picks the peer: if slot 0 is empty or is the sender, the target is slot 1,
                    // otherwise slot 0. Example: a packet from slot 1's socket finds that slot 0
                    // is not the sender, so i stays 0.
                    if (this.clients[0] == null || this.clients[0].AcceptSocket.Handle.Equals(senderSocketHandle))
                    {
                        i = 1;
                    }

                    if ((this.clients[i] != null))
                    {
                        //only send if it's not our sender
                        if (!this.clients[i].AcceptSocket.Handle.Equals(senderSocketHandle))
                        {
                            this.clients[i].AcceptSocket.Send(data, offset, size, SocketFlags.None);
                            retVal = true;

                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogWrapper.Instance.log(RenviVex.LogMsgSource.Fail, "SimpleTCPLink.RouteBuffer() threw exception:" + e.Message + ";" + e.StackTrace);
                // Any failure, such as a send on a closed socket, tears down the whole link rather
                // than just skipping this buffer.
                this.Destroy();
            }
            return retVal;

        }

        #region Callable
        public void Destroy()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.innerLock, ref lockTaken);
                if (!this.destroyed)
                {
                    this.destroyed = true;
                    this.route = false;
                    if (this.removeLinkCallback != null)
                    {
                        this.removeLinkCallback(this.Key, this.clients);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.innerLock);
                }
            }
        }
        #endregion Callable
        #endregion Member Methods
    }
}
