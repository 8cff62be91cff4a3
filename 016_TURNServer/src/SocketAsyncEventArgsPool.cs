/*
 * Holds reusable SocketAsyncEventArgs on a stack guarded by a lock on the stack itself, with a
 * manual-reset event that callers can wait on while the pool is empty. Push sets the event after
 * adding an item, and Pop resets it when it finds nothing, returning null instead of blocking.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;


namespace TURNServer
{
    // Represents a collection of reusable SocketAsyncEventArgs objects.  
    class SocketAsyncEventArgsPool
    {
        private System.Collections.Generic.Stack<SocketAsyncEventArgs> m_pool;
        /// <summary>
        /// Starts signalled and goes unsignalled only when a Pop finds the pool empty, so a waiter
        /// should retry Pop after waking, since another thread may take the item first.
        /// </summary>
        public ManualResetEvent availableEvent;

        public SocketAsyncEventArgsPool(int capacity)
        {
            m_pool = new Stack<SocketAsyncEventArgs>(capacity);
            availableEvent = new ManualResetEvent(true);
        }

        public void Push(SocketAsyncEventArgs item)
        {
            if (item == null) { throw new ArgumentNullException("Items added to a SocketAsyncEventArgsPool cannot be null"); }
            //EASY INLINE OPTIMIZATION
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.m_pool, ref lockTaken);
                m_pool.Push(item);
                availableEvent.Set();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.m_pool);
                }
            }
           
        }

        public SocketAsyncEventArgs Pop()
        {
            SocketAsyncEventArgs retVal = null;
            bool lockTaken = false;

            try
            {
                Monitor.Enter(this.m_pool, ref lockTaken);
                // Count is read here while the stack lock is held.
                if (Count > 0)
                {
                    retVal = m_pool.Pop();
                    
                }
                else
                {
                    availableEvent.Reset();
                    retVal = null;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.m_pool);
                }
            }

            return retVal;
        }

        public int Count
        {
            get
            {
                return m_pool.Count;
            }
        }

    }
}
