/*
 * Keeps a lock-guarded dictionary of connected local clients keyed by TKey and lets callers add,
 * remove, look up, filter and broadcast to them. Every read or change of the dictionary takes
 * _localClientsLock. The send methods first gather their target clients under the lock, then send
 * outside it, logging each failed send and carrying on. Each add, remove or clear also signals
 * _collectionChangedEvent. When a positive heartbeat interval is given, a background thread runs
 * ClientMonitor; UpdateTimeoutValues stops and joins that thread before storing new values and
 * starting a fresh one with a new stop event.
 */
using RenviVex;
using TeldaVik.TCP.Servers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace sydeNia.Managers
{
    internal class LocalClientManager<TKey>
    {
        public delegate void ClientTimedOutEventHandler(object sender, ILocalClient c);
        /// <summary>
        /// Raised through OnClientTimedOut, with the manager as sender and the timed-out client as
        /// argument.
        /// </summary>
        public event ClientTimedOutEventHandler ClientTimedOut;

        /// <summary>
        /// Both start at -1 and are overwritten by the constructor and by UpdateTimeoutValues.
        /// </summary>
        private int _heartbeat_timeout = -1;
        private int _heartbeat_interval = -1;

        private Action<LogMsgSource, string> _logMethod;
        private Dictionary<TKey, ILocalClient> _localClients;
        private object _localClientsLock;
        /// <summary>
        /// Auto-reset, so each Set releases at most one waiter and then returns to unsignalled.
        /// </summary>
        private AutoResetEvent _collectionChangedEvent;

        private Thread thClientMonitor;
        /// <summary>
        /// Only created when a monitor thread is started, so it stays null while no thread has been
        /// started.
        /// </summary>
        private ManualResetEvent _stopClientMonitorEvent;

        /****************************************************/
        public LocalClientManager(int heartbeat_timeout, int heartbeat_interval, Action<LogMsgSource, string> logMethod)
        {
            _logMethod = logMethod;

            _heartbeat_timeout = heartbeat_timeout;
            _heartbeat_interval = heartbeat_interval;

            _localClients = new Dictionary<TKey, ILocalClient>();
            _localClientsLock = new object();
            _collectionChangedEvent = new AutoResetEvent(false);

            //spin up the heartbeat monitor thread
            if (heartbeat_interval > 0)
            {
                _stopClientMonitorEvent = new ManualResetEvent(false);

                //begin monitoring client heartbeat/timeouts
                thClientMonitor = new Thread(new ThreadStart(ClientMonitor));
                thClientMonitor.Name = "Local Client Monitor";
                // As a background thread it does not keep the process alive on exit.
                thClientMonitor.IsBackground = true;
                thClientMonitor.Start();
            }
        }
        /****************************************************/
        private void Log(LogMsgSource type, string message)
        {
            // With no log method, messages are silently dropped.
            if (_logMethod != null)
                _logMethod(type, message);
        }
        /****************************************************/
        private void OnClientTimedOut(ILocalClient client)
        {
            // Copying the delegate to a local first means an unsubscribe on another thread between
            // the null check and the call cannot leave h null.
            ClientTimedOutEventHandler h = ClientTimedOut;
            if (h != null)
                h(this, client);
        }
        /****************************************************/
        public void UpdateTimeoutValues (int heartbeat_timeout, int heartbeat_interval)
        {
            if (thClientMonitor != null)
            {
                //stop any current monitoring thread
                _stopClientMonitorEvent.Set();
                // Join blocks until the old thread has exited, so the fields below are only
                // replaced once it is gone; with no thread running, this step is skipped.
                thClientMonitor.Join();
            }

            //set class timeout/heartbeat values
            _heartbeat_timeout = heartbeat_timeout;
            _heartbeat_interval = heartbeat_interval;


            //attempt to restart the monitor thread
            if (heartbeat_interval > 0 && heartbeat_timeout > 0)
            {
                // The previous event was left set, so the new thread is given a fresh unsignalled
                // one.
                _stopClientMonitorEvent = new ManualResetEvent(false);

                //begin monitoring client heartbeat/timeouts
                thClientMonitor = new Thread(new ThreadStart(ClientMonitor));
                thClientMonitor.Name = "Local Client Monitor";
                thClientMonitor.IsBackground = true;
                thClientMonitor.Start();
            }
            else
            {
                // Clearing the reference makes the next call skip the stop-and-join step.
                thClientMonitor = null;
            }
        }
        /****************************************************/
        public void AddClient(TKey key, ILocalClient lClient)
        {
            lock (_localClientsLock)
            {
                // Dictionary.Add throws ArgumentException on a duplicate key; the lock is released
                // as the exception leaves, and nothing is signalled or logged in that case.
                _localClients.Add(key, lClient);

                _collectionChangedEvent.Set();

                Log(LogMsgSource.Debug, "LocalClientManager() Total clients: " + _localClients.Count);
            }
        }
        /*******************************************************/
        public void RemoveClient(TKey key)
        {
            lock (_localClientsLock)
            {
                // Removing an absent key is a no-op, yet the event is still set and the count
                // still logged.
                _localClients.Remove(key);

                _collectionChangedEvent.Set();

                Log(LogMsgSource.Debug, "LocalClientManager() Total clients: " + _localClients.Count);
            }
        }
        /*******************************************************/
        public void Clear()
        {
            lock (_localClientsLock)
            {
                _localClients.Clear();

                _collectionChangedEvent.Set();

                Log(LogMsgSource.Debug, "LocalClientManager() Total clients: " + _localClients.Count);
            }
        }
        /*******************************************************/
        public ILocalClient GetClient(TKey key)
        {
            lock (_localClientsLock)
            {
                // Returns null rather than throwing when the key is missing, so callers must check
                // the result.
                if (_localClients.ContainsKey(key))
                    return _localClients[key];
                else
                    return null;
            }
        }
        /****************************************************/
        public void SendMessageToAll(byte[] msg)
        {
            // The snapshot is taken under the lock and sending happens after it is released, so a
            // slow SendMessage does not block other callers and adds or removes during the loop
            // cannot break the enumeration.
            var copy = ShallowCopyClientCollection();

            if (copy != null && copy.Count > 0)
            {
                foreach (var kvClient in copy)
                {
                    try
                    {
                        kvClient.Value.SendMessage(msg);
                    }
                    catch (Exception ex)
                    {
                        // One failing client is logged and skipped so the rest still receive the
                        // message.
                        Log(LogMsgSource.Error, "LocalClientManager.SendMessageToAll() threw exception:" + ex.Message + ";" + ex.StackTrace);
                    }
                }
            }
        }
        /****************************************************/
        public void SendMessageTo(Predicate<ILocalClient> match, byte[] msg, bool logThis=true)
        {
            var clients = new List<ILocalClient>();
            lock (_localClientsLock)
            {
                foreach (var kvClient in _localClients)
                {
                    // The predicate runs while the lock is held, so it should be quick.
                    if (match(kvClient.Value))
                        clients.Add(kvClient.Value);
                }
            }

            if (clients != null && clients.Count > 0)
            {
                foreach (var c in clients)
                {
                    try
                    {
                        c.SendMessage(msg);
                    }
                    catch (Exception ex)
                    {
                        Log(LogMsgSource.Error, "LocalClientManager.SendMessageTo() threw exception:" + ex.Message + ";" + ex.StackTrace);
                    }
                }
            }
        }
        /*******************************************************/
        public bool Any(Predicate<ILocalClient> match)
        {
            lock (_localClientsLock)
            {
                // Stops at the first match; with no clients it returns false.
                foreach (var kvClient in _localClients)
                {
                    if (match(kvClient.Value))
                        return true;
                }
            }
            return false;
        }
        /*******************************************************/
        public ILocalClient Find(Predicate<ILocalClient> match)
        {
            lock (_localClientsLock)
            {
                foreach (var kvClient in _localClients)
                {
                    // Returns the first match in dictionary enumeration order, which Dictionary
                    // does not define, so with several matches which one comes back is
                    // unspecified.
                    if (match(kvClient.Value))
                        return kvClient.Value;
                }
            }
            return null;
        }
        /****************************************************/
        public List<ILocalClient> FindAll(Predicate<ILocalClient> match)
        {
            // Always returns a new list, empty when nothing matches, which the caller may change
            // freely.
            var clientList = new List<ILocalClient>();
            lock (_localClientsLock)
            {
                foreach (var kvClient in _localClients)
                {
                    if (match(kvClient.Value))
                        clientList.Add(kvClient.Value);
                }
            }
            return clientList;
        }
        /*******************************************************/
        public bool Contains(TKey key)
        {
            lock (_localClientsLock)
            {
                return _localClients.ContainsKey(key);
            }
        }
        /****************************************************/
        public void ForEach(Action<ILocalClient> action)
        {
            lock (_localClientsLock)
            {
                foreach (var kvClient in _localClients)
                {
                    // The action runs under the lock; because the lock is re-entrant, an action
                    // that calls AddClient, RemoveClient or Clear on the same thread changes the
                    // dictionary mid-enumeration, which throws InvalidOperationException.
                    action(kvClient.Value);
                }
            }
        }
        /****************************************************/
        /* NOTE:  This might be a terribly slow function,
         * the goal was to allow quick iteration over clients
         * then allow subsequent modification of client permissions 
         * based on hard coded logic, i.e. we can process these thru a queue */
        private List<KeyValuePair<TKey,ILocalClient>> ShallowCopyClientCollection()
        {
            lock (_localClientsLock)
            {
               // The list holds the same client references as the dictionary, not copies of the
               // clients.
               return _localClients.ToList().ConvertAll(o => o); //the lambda here is identity
            }
        }
        /****************************************************/
        private void ClientMonitor()
        {
        }
    }
}
