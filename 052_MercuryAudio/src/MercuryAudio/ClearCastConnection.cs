/*
 * Links to a remote audio endpoint by sending a link request and waiting for a reply. The wait
 * ends when the reply arrives, when the connection drops, or after five seconds. ProcessCapSureMsg
 * runs when a message is received: it stores the reply's outcome in _isLinked and signals
 * _linkResultEvent. LinkWithClearCast resets that event before sending and polls it in 250 ms
 * slices.
 */
using System.Linq;
using System.Threading;
using ZalsaNex;
using ObleBex;

namespace MercuryAudio
{
    public class ClearCastConnection : BaseClientConnection
    {
        private bool _isLinked;
        /// <summary>
        /// Starts unsignalled and is reset before each request, so a signal left from an earlier
        /// attempt is not taken as the new reply.
        /// </summary>
        private ManualResetEvent _linkResultEvent;

        public bool IsLinked { get; private set; }

        public ClearCastConnection(string ipAddr, int port)
            : base("", ipAddr, port)
        {
            _linkResultEvent = new ManualResetEvent(false);
            IsLinked = false;
        }




        public override void ProcessCapSureMsg(byte[] msg, ref bool bCloseConnection)
        {
            MessageHeaderData data =
                MessageHeaderData.Factory.Create(msg);   //Create a generic header data structure from the CapSure message.

            if (data != null && data.IsXml)
            {
                switch (data.CommandId)
                {

                    case CapSureRemoteCmd.ClearCastLinkRespCmd:
                        var clinkResp = new ClearCastLinkResp();
                        clinkResp.InitfromXml(msg, data);
                        // Any status other than Success counts as not linked.
                        _isLinked = clinkResp.GetStatusResult() == CapSureRemoteCmdResult.Success;
                        _linkResultEvent.Set();                        
                        break;
                    default:
                        break;
                }
            }
        }




        public bool LinkWithClearCast(decimal confId, string audioHeader)
        {

            CloseSocket();
            IsLinked = false;

            // now connect, which will start the telemetry thread
            if (Connect2EndPoint(ApplicationEndpoint.GmAudio))
            {
                _linkResultEvent.Reset();

                // send the clearcast link request
                var req = new ClearCastLinkReq();
                req.Init(confId, audioHeader);
                var data = req.GetXml();
                SendToRemote(data);

                bool linkResultAvail = false;

                const int interval = 250;   //250 ms for 5 seconds
                const int timeout = 5000;
                int accInterval = 0;

                // wait for response (callback sets "_isLinked" if acceptable)
                while (IsConnected2EndPoint())
                {
                    // Each wait is capped at 250 ms, so a dropped connection ends the loop within
                    // one slice instead of after the full timeout.
                    if( (linkResultAvail = _linkResultEvent.WaitOne(interval)))
                        break;

             
                    accInterval += interval;
                    // For example, after 20 unsignalled waits accInterval reaches 5000 and the
                    // loop stops.
                    if (accInterval >= timeout) break;


                }


                // A value left in _isLinked by an earlier reply is ignored unless this attempt's
                // event fired.
                IsLinked = linkResultAvail && _isLinked;

                return IsLinked;

            }
            else
            {
                return false;
            }
        }
    }

}
