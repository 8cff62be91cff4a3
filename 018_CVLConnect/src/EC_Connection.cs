using System;

using ObleBex;
using ZalsaNex;

namespace CVLConnect
{
    /// <summary>
    /// Client connection to the local service on loopback port 9104; each incoming message is
    /// parsed for its header and passed on to the handler given at construction.
    /// </summary>
    class EC_Connection : BaseClientConnection
    {
        private Action<byte[], MessageHeaderData> _msghandler;
        public EC_Connection(Action<byte[], MessageHeaderData> msgHandler)
            : base("EncounterConnection", "127.0.0.1", 9104)
        {
            _msghandler = msgHandler;
        }

        /// <summary>
        /// Connects only when not already connected, and after a connect reports the re-checked
        /// link state rather than the connect call's own result.
        /// </summary>
        public bool ConnectToEncounterConnection()
        {
            bool ret = IsConnected2EndPoint();
            if (!ret)
            {
                ret = Connect2EndPoint(ApplicationEndpoint.EncounterConnection);
                if (ret)
                    ret = IsConnected2EndPoint();
            }
            return ret;
        }

        /// <summary>
        /// Messages whose header cannot be created are dropped, and so is every message when no
        /// handler was supplied; closeSocketConn is left unchanged.
        /// </summary>
        public override void ProcessCapSureMsg(byte[] msg, ref bool closeSocketConn)
        {
            MessageHeaderData mhd = MessageHeaderData.Factory.Create(msg);
            if (mhd != null)
            {
                if (_msghandler != null)
                    _msghandler(msg, mhd);
            }
        }
    }
}
