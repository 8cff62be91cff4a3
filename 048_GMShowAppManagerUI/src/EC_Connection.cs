using System;
using ObleBex;
using ZalsaNex;

namespace GMShowAppManagerUI
{
    class EC_Connection : BaseClientConnection
    {
        private Action<byte[], MessageHeaderData> _msghandler;
        public EC_Connection(Action<byte[], MessageHeaderData> msgHandler)
            : base("EncounterConnection", "127.0.0.1", 9104)
        {
            _msghandler = msgHandler;
        }

        public bool ConnectToEncounterConnection()
        {
            bool res = this.IsConnected2EndPoint();
            if (!res)
            {
                bool conn = this.Connect2EndPoint(ApplicationEndpoint.CapSureMonitorUI);
                if (conn)
                {
                    res = this.IsConnected2EndPoint();
                }
            }
            return res;
        }

        public override void ProcessCapSureMsg(MessageHeaderData mhd, byte[] msg)
        {
            // A null handler, as Program passes, means incoming messages are silently dropped.
            if (mhd != null && _msghandler != null)
            {
                _msghandler(msg, mhd);
            }
        }

    }
}
