namespace ObleBex
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Microsoft.Win32;
    using ObleBex.Client;
    using ZalsaNex;

    /// <summary>
    /// Link of a local program to a ZalsaNex server (the hub on 127.0.0.1:9104 for most callers).
    /// Subclasses override one of the two ProcessCapSureMsg forms; the (byte[], ref bool) form
    /// parses the header and calls the (MessageHeaderData, byte[]) form.
    /// The name is the program's key under HKLM\Software\[Wow6432Node\]LANLEDEX GROUP,LLC, whose
    /// values Path and ExeName tell where it is installed.
    /// </summary>
    public abstract class BaseClientConnection
    {
        private const string REG_COMPANY = "LANLEDEX GROUP,LLC";

        private string _name;
        private string _ip;
        private int _port;
        private TCPClient_Vanilla _client;
        internal ApplicationEndpoint _appEndpoint;     // set by Connect2EndPoint: the sender of LicensingHelper's query

        public BaseClientConnection(string name, string ip, int port)
        {
            _name = name;
            _ip = ip;
            _port = port;
            _client = new TCPClient_Vanilla(-1, -1, MessageReceived, null);
        }

        public virtual void ProcessCapSureMsg(MessageHeaderData mhd, byte[] msg)
        {
        }

        public virtual void ProcessCapSureMsg(byte[] msg, ref bool bCloseConnection)
        {
            ProcessCapSureMsg(MessageHeaderData.Factory.Create(msg), msg);
        }

        /// <summary>
        /// Connects to ip:port and tells the server which endpoint this client is; the hub learns
        /// a client's endpoint only from this SetApplicationEndpointReq.
        /// </summary>
        public bool Connect2EndPoint(ApplicationEndpoint appEndpoint)
        {
            _appEndpoint = appEndpoint;
            if (!_client.Connect(_ip, _port))
                return false;

            SetApplicationEndpointReq req = new SetApplicationEndpointReq();
            req.Init(appEndpoint, ApplicationEndpoint.AGGREGATE_LOCAL, appEndpoint);
            return _client.SendMessage(req.GetXml());
        }

        public bool IsConnected2EndPoint()
        {
            return _client.IsConnected;
        }

        public bool SendToRemote(byte[] msg)
        {
            return _client.SendMessage(msg);
        }

        public void CloseSocket()
        {
            _client.Disconnect();
        }

        public bool IsEndPointRunning()
        {
            string path, exeName;
            if (!GetEndPointFromRegistry(out path, out exeName))
                return false;
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exeName)).Length > 0;
        }

        public bool StartEndPoint(string args = "")
        {
            string path, exeName;
            if (!GetEndPointFromRegistry(out path, out exeName))
                return false;
            if (!exeName.EndsWith(".exe"))
                exeName += ".exe";
            string fullPath = Path.Combine(path, exeName);
            try
            {
                if (File.Exists(fullPath))
                {
                    Process.Start(new ProcessStartInfo { FileName = fullPath, WorkingDirectory = path, Arguments = args });
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        private void MessageReceived(MessageHeaderData mhd, byte[] msg)
        {
            bool bCloseConnection = false;
            ProcessCapSureMsg(msg, ref bCloseConnection);
            if (bCloseConnection)
                CloseSocket();
        }

        private bool GetEndPointFromRegistry(out string path, out string exeName)
        {
            path = null;
            exeName = null;
            // 64-bit view first, then the 32-bit node
            foreach (string key in new string[] { "Software\\" + REG_COMPANY, "Software\\Wow6432Node\\" + REG_COMPANY })
            {
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(key + "\\" + _name))
                {
                    if (rk != null)
                    {
                        path = rk.GetValue("Path") as string;
                        exeName = rk.GetValue("ExeName") as string;
                        return path != null && exeName != null;
                    }
                }
            }
            return false;
        }
    }
}
