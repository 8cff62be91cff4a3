/*
 * Fetches a JSON list of relay servers grouped by region, over HTTP through the given proxy when
 * URL is set or from the local file servers.dat when it is empty, and turns each listed server
 * into a child test. Entries of type "udp" become ServerTest_ClearSteth_UDPTURN tests and entries
 * of type "tcp" become ServerTest_TCPServer tests with SSL, certificate ignoring and AD
 * authentication all off. Test reports only how the fetch went; the child tests are left in
 * TURNServerTests for the caller to run after Test returns.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using TeldaVik.UDP.Clients;
using TeldaVik.TCP.Clients;
using TeldaVik.TCP.Clients.Base;
using Newtonsoft.Json;

namespace SellaLin.ServerTests
{
    class ServerTest_ClearSteth_TURNS : IServerTest
    {
        #region Implementation of IServerTest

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

        public string URL
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilt from scratch on each call to Test, so it only reflects the most recent list that
        /// was fetched; every child it holds has ID -1.
        /// </summary>
        public List<IServerTest> TURNServerTests
        {
            get;
            set;
        }
    
        public ServerTest_ClearSteth_TURNS(int id, string title, string url)
        {
            ID = id;
            Title = title;
            URL = url;

            TURNServerTests = new List<IServerTest>();
        }

        /// <summary>
        /// The timeout goes to ManualResetEvent.WaitOne, so it is in milliseconds. The result is
        /// Pending if BeginGet returns false and its callback has not run.
        /// </summary>
        public AsyncConnectionResult Test(HTTPProxy proxy, int timeout)
        {
            // Cleared first so that running the test again does not pile new children on top of
            // those from the previous list.
            TURNServerTests.Clear();
 
            AsyncConnectionResult result = AsyncConnectionResult.Pending;

            if (!String.IsNullOrEmpty(URL))
            {
                var client = new HTTPClient_Vanilla((src, m) => Log(m));
                client.Proxy = proxy;
                var connectionResultEvent = new ManualResetEvent(false);
                CancellationTokenSource cancellationTokenSource = null;
                byte[] data = null;

                // The callback may run on another thread; it writes the captured result and data
                // before signalling the event, so both are set once the wait returns.
                var success = client.BeginGet(URL, "application/json; charset=utf-8", (r, d) =>
                {
                    result = r;
                    data = d;
                    connectionResultEvent.Set();
                }, out cancellationTokenSource);

                // On timeout the request is cancelled and the code waits for the callback, so that
                // it cannot overwrite Timedout later or write data after the check below.
                if (success && !connectionResultEvent.WaitOne(timeout))
                {
                    cancellationTokenSource.Cancel();
                    connectionResultEvent.WaitOne();
                    result = AsyncConnectionResult.Timedout;
                }

                if (result == AsyncConnectionResult.Success && data != null)
                {
                    ParseTURNList(data);
                }
            }
            else
            {
                // A relative path, so it is resolved against the process's current directory.
                // Success here only means the file was read, even if parsing then adds no tests.
                byte[] data = OpenFile("servers.dat");

                if (data != null)
                {
                    result = AsyncConnectionResult.Success;
                    ParseTURNList(data);
                }
            }

            return result;
        }

        /// <summary>
        /// Expects a top-level "regions" array whose items each hold a "servers" array. For
        /// example, {"regions":[{"servers":[{"ip":"h","port":3478,"type":"UDP","name":"a"}]}]} adds
        /// one UDP test titled "TURN (UDP):h:3478, (a)". Any exception, such as bad JSON or a
        /// missing "regions", is logged and ends the loop, keeping the tests already added.
        /// </summary>
        private bool ParseTURNList(byte[] data)
        {
            try
            {
                string jsonText = Encoding.UTF8.GetString(data);
                dynamic dynObj = JsonConvert.DeserializeObject(jsonText);
                List<Region> regions = ((List<Region>)Newtonsoft.Json.Linq.JArray.FromObject(dynObj.regions).ToObject(typeof(List<Region>)));

                foreach (Region r in regions)
                {
                    foreach (TURNServer ts in r.servers)
                    {
                        // Lower-casing makes "UDP" and "udp" match alike; a server with a null
                        // type throws, which the catch below logs. Types other than udp and tcp
                        // add nothing.
                        switch (ts.type.ToLower())
                        {
                            case "udp":
                                ServerTest_ClearSteth_UDPTURN udpTurn = new ServerTest_ClearSteth_UDPTURN(-1, "TURN (UDP):" + ts.ip + ":" + ts.port + ", (" + ts.name + ")", ts.ip, ts.port);
                                TURNServerTests.Add(udpTurn);
                                break;

                            case "tcp":
                                ServerTest_TCPServer tcpTurn = new ServerTest_TCPServer(-1, "TURN (TCP):" + ts.ip + ":" + ts.port + ", (" + ts.name + ")", ts.ip, ts.port, false, false, false);
                                TURNServerTests.Add(tcpTurn);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log("ParseTURNList() threw exception:" + e.Message + ";" + e.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Returns null on any read failure and logs only the message, which sends Test down the
        /// no-data path with a Pending result.
        /// </summary>
        private byte[] OpenFile(string filepath)
        {
            try
            {
                return File.ReadAllBytes(filepath);
            }
            catch (Exception e)
            {
                Log("OpenFile() threw exception:" + e.Message);
            }

            return null;
        }

        private void Log(string msg)
        {
            // Prefixes the class name so that messages from different tests can be told apart in a
            // shared log.
            if (LogMethod != null)
                LogMethod("ServerTest_ClearSteth_TURNS." + msg);
        }

        #endregion




        /// <summary>
        /// Shapes the JSON is bound to when deserialising; ParseTURNList reads only ip, port, type
        /// and name from each server.
        /// </summary>
        class Region
        {
            public string name { get; set; }
            public List<TURNServer> servers { get; set; }
        }

        class TURNServer
        {
            public string ip { get; set; }
            public int port { get; set; }
            public string type { get; set; }
            public string name { get; set; }
            public UInt32 priority { get; set; }
            public double rtt { get; set; }
            public ManualResetEvent completedEvent { get; set; }
        }
    }
}
