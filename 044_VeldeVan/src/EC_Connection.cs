/*
 * Client connection to a local endpoint on port 9104 that passes each incoming message to a single
 * handler set by the owner. Connecting reuses a link that is already up and only tries to connect
 * when none is. Messages that arrive with no handler set, or with a null header, are dropped.
 */
using ZalsaNex;
using ObleBex;

namespace VeldeVan
{
    class EC_Connection : BaseClientConnection
    {
        public delegate void MessageHandler(ref byte[] msg, ref MessageHeaderData mhd);
        private MessageHandler msghandler;

        public EC_Connection() : base("EncounterConnection", "127.0.0.1", 9104)
        { }

        public void SetMessageHandler(MessageHandler mh)
        {
            msghandler = mh;
        }

        public bool ConnectToEncounterConnection()
        {
            bool bret = IsConnected2EndPoint();
            if (bret == false)
            {
                if (Connect2EndPoint(ApplicationEndpoint.ECServer))
                    bret = IsConnected2EndPoint();
            }

            return bret;
        }

        public override void ProcessCapSureMsg(MessageHeaderData mhd, byte[] msg)
        {
            if (msghandler != null && mhd != null)
                msghandler(ref msg, ref mhd);
        }
    }
}
