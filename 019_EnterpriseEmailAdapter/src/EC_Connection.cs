using System;
using ObleBex;
using ZalsaNex;

namespace EnterpriseEmailAdapter
{
    internal class EC_Connection : BaseClientConnection
    {
        private Action<byte[], MessageHeaderData> _msghandler;

        public EC_Connection(Action<byte[], MessageHeaderData> msgHandler) : base("EncounterConnection", "127.0.0.1", 9104)
        {
            _msghandler = msgHandler;
        }

        /// <summary>
        /// Returns true at once if already connected; otherwise makes one Connect2EndPoint attempt
        /// and then re-checks the link, so success needs both steps.
        /// </summary>
        public bool ConnectToEncounterConnection()
        {
            var bRet = IsConnected2EndPoint();
            if (bRet == false)
            {
                if (Connect2EndPoint(ApplicationEndpoint.EncounterConnection))
                    bRet = IsConnected2EndPoint();
            }

            return bRet;
        }

        /// <summary>
        /// A message whose header factory returns null is dropped, and closeSocketConn is never
        /// changed here.
        /// </summary>
        public override void ProcessCapSureMsg(byte[] msg, ref bool closeSocketConn)
        {
            var mhd = MessageHeaderData.Factory.Create(msg);
            if (mhd != null)
            {
                if (_msghandler != null)
                    _msghandler(msg, mhd);
            }
        }
    }
}
