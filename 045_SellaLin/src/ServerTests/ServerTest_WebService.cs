/*
 * Holds the id, title and URL of a web-service server test behind the IServerTest interface. Its
 * Test returns Inconclusive at once, without any network access, whatever proxy or timeout is
 * passed. Its Log prefixes each message with the class name and passes it to LogMethod when one is
 * set.
 */
using System;
using System.Xml.Serialization;
using System.Net.Sockets;
using System.Security.Cryptography;

using TeldaVik.TCP.Clients;


namespace SellaLin.ServerTests
{
    class ServerTest_WebService : IServerTest
    {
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

        public ServerTest_WebService(int id, string title, string url)
        {
            ID = id;
            Title = title;
            URL = url;
        }

        public AsyncConnectionResult Test(HTTPProxy proxy, int timeout)
        {
            return AsyncConnectionResult.Inconclusive;
        }

        private void Log(string msg)
        {
            if (LogMethod != null)
            {
                LogMethod("ServerTest_WebService." + msg);
            }
        }

    }
}
