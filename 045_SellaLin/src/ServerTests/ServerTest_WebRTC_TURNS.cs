/*
 * Fetches a JSON list of WebRTC ICE servers, over HTTP through the given proxy when URL is set or
 * from the local file webrtc_servers.dat when it is empty, and turns each entry into a
 * ServerTest_WebRTC_UDPTURN child test. Unlike the region-based list, entries are not filtered by
 * type: every item in "iceServers" becomes a child, using its url as both title and target. Test
 * reports only how the fetch went, and the children are left in TURNServerTests for the caller.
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
    class ServerTest_WebRTC_TURNS : IServerTest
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
        /// Emptied and refilled on each Test call; each child has ID -1.
        /// </summary>
        public List<IServerTest> TURNServerTests
        {
            get;
            set;
        }
    
        public ServerTest_WebRTC_TURNS(int id, string title, string url)
        {
            ID = id;
            Title = title;
            URL = url;

            TURNServerTests = new List<IServerTest>();
        }

        /// <summary>
        /// The timeout is in milliseconds, as taken by WaitOne. The result stays Pending when
        /// BeginGet returns false and no callback has set it.
        /// </summary>
        public AsyncConnectionResult Test(HTTPProxy proxy, int timeout)
        {
            TURNServerTests.Clear();
 
            AsyncConnectionResult result = AsyncConnectionResult.Pending;

            if (!String.IsNullOrEmpty(URL))
            {
                var client = new HTTPClient_Vanilla((src, m) => Log(m));
                client.Proxy = proxy;
                var connectionResultEvent = new ManualResetEvent(false);
                CancellationTokenSource cancellationTokenSource = null;
                byte[] data = null;

                // result and data are captured and written from the callback, which may run on
                // another thread, before the event is signalled.
                var success = client.BeginGet(URL, "application/json; charset=utf-8", (r, d) =>
                {
                    result = r;
                    data = d;
                    connectionResultEvent.Set();
                }, out cancellationTokenSource);

                // After cancelling, the code waits for the callback so that its late writes cannot
                // replace Timedout or supply data to the parse below.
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
                // Resolved against the current directory. Reading the file alone makes the result
                // Success, whether or not any entries parse.
                byte[] data = OpenFile("webrtc_servers.dat");

                if (data != null)
                {
                    result = AsyncConnectionResult.Success;
                    ParseTURNList(data);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the top-level "iceServers" array. For example,
        /// {"iceServers":[{"url":"turn:h:3478","username":"u","credential":"c"}]} adds one test
        /// whose title and target are both "turn:h:3478"; username and credential are not passed
        /// on. A parse failure is logged, and tests added before it stay in the list.
        /// </summary>
        private bool ParseTURNList(byte[] data)
        {
            try
            {
                string jsonText = Encoding.UTF8.GetString(data);
                dynamic dynObj = JsonConvert.DeserializeObject(jsonText);
                List<TURNServer> servers = ((List<TURNServer>)Newtonsoft.Json.Linq.JArray.FromObject(dynObj.iceServers).ToObject(typeof(List<TURNServer>)));

                foreach (TURNServer ts in servers)
                {
                    ServerTest_WebRTC_UDPTURN udpTurn = new ServerTest_WebRTC_UDPTURN(-1, ts.url, ts.url);
                    TURNServerTests.Add(udpTurn);
                }
            }
            catch (Exception e)
            {
                Log("ParseTURNList() threw exception:" + e.Message + ";" + e.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Any read error is logged by message and turned into null, so Test then returns Pending.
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
            if (LogMethod != null)
                LogMethod("ServerTest_WebRTC_TURNS." + msg);
        }

        #endregion


 
        
        /// <summary>
        /// Bound by property name to each iceServers item; only url is read by ParseTURNList.
        /// </summary>
        class TURNServer
        {
            public string url { get; set; }
            public string username { get; set; }
            public string credential { get; set; }

            public ManualResetEvent completedEvent { get; set; }
        }
    }
}
