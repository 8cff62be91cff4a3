using System;
using ObleBex;
using ZalsaNex;

namespace GM_WAVitalsManager
{
    /// <summary>
    /// Link of the vitals manager to the EC hub at the configured address, as endpoint
    /// GM_WAVitalsManager; every message from the hub goes to the handler.
    /// </summary>
    class EC_Connection : BaseClientConnection
    {
        private Action<MessageHeaderData, byte[]> _msghandler;

        public EC_Connection(string ip, int port, Action<MessageHeaderData, byte[]> msgHandler)
            : base("EncounterConnection", ip, port)
        {
            _msghandler = msgHandler;
        }

        /// <summary>
        /// An existing connection is reused; otherwise one attempt is made.
        /// </summary>
        public bool ConnectToEncounterConnection()
        {
            bool res = this.IsConnected2EndPoint();
            if (!res)
            {
                if (this.Connect2EndPoint(ApplicationEndpoint.GM_WAVitalsManager))
                {
                    res = this.IsConnected2EndPoint();
                }
            }
            return res;
        }

        public override void ProcessCapSureMsg(MessageHeaderData mhd, byte[] msg)
        {
            if (mhd != null && _msghandler != null)
            {
                _msghandler(mhd, msg);
            }
        }
    }
}
