/*
 * Thread-safe last-in, first-out store of reusable items; every operation locks the inner stack.
 * The capacity only sizes it at start, and Pop on an empty pool throws InvalidOperationException,
 * so callers check Count first.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace TeldaVik.Utilities
{
    internal class Pool<TClient>
    {
        private Stack<TClient> m_pool;

        public Pool(int capacity)
        {
            m_pool = new Stack<TClient>(capacity);
        }

        public void Push(TClient item)
        {
            lock (m_pool)
            {
                m_pool.Push(item);
            }
        }

        public TClient Pop()
        {
            lock (m_pool)
            {
                return m_pool.Pop();
            }
        }

        public int Count
        {
            get
            {
                lock (m_pool)
                {
                    return m_pool.Count;
                }
            }
        }
    }
}
