/*
 * Reads a server address, port and conference id from an XML file, connects to the local
 * EncounterConnection endpoint through EC_Connection, and sends it two requests: one to connect to
 * that server and one to start the CVLConnect endpoint. All of this runs inside the constructor,
 * which then blocks until a StartStopEndpointRespCmd reply comes in, the connection drops, or
 * about ten one-second waits pass. EC_MessageHandler is called back by EC_Connection and sets the
 * event the constructor waits on.
 */
using System;
using System.Threading;
using ZalsaNex;
using ObleBex;
using RenviVex;
using System.IO;
using System.Xml.Linq;
using System.Text;

namespace EnterpriseEmailAdapter
{
    internal class EmailAdapter
    {
        private Action<LogMsgSource, string> _logMethod;
        private EmailAttachment _emailAttachment;
        private EC_Connection _ecConnection;
        private ManualResetEvent _cvlConnectStartupEvent;

        public EmailAdapter(string filepath, Action<LogMsgSource, string> logMethod)
        {
            _logMethod = logMethod;

            // If the file can't be read or parsed, no connection is made and the constructor only
            // logs and returns.
            if (OpenEmailAttachment(filepath))
            {
                Log(LogMsgSource.eUserLog, "constructor() - Connecting to " + _emailAttachment.IP + ":" + _emailAttachment.Port + ", Conference:" + _emailAttachment.ConferenceId);

                _ecConnection = new EC_Connection(EC_MessageHandler);
                if (_ecConnection.ConnectToEncounterConnection())
                {
                    Log(LogMsgSource.eUserLog, "constructor() - Connected to EC");

                    // Created before either request is sent, so the handler has an event to set
                    // when the reply comes.
                    _cvlConnectStartupEvent = new ManualResetEvent(false);
                    var ecECC = new EnterpriseConnectToeNcounterServerReq();
                    // Source is EncounterConnection and destination CaseCenter, carrying the
                    // address, port and conference read from the file.
                    ecECC.Init(ApplicationEndpoint.EncounterConnection, ApplicationEndpoint.CaseCenter, _emailAttachment.IP, _emailAttachment.Port, _emailAttachment.ConferenceId);
                    var buffer = ecECC.GetXml();
                    _ecConnection.SendToRemote(buffer);

                    // Sent after the connect request on the same connection; asks for CVLConnect
                    // to be started, with an empty final argument.
                    var ecStartCVLConnect = new StartStopEndpointReq();
                    ecStartCVLConnect.Init(ApplicationEndpoint.EncounterConnection, ApplicationEndpoint.CaseCenter,
                    ApplicationEndpoint.CVLConnect, EndpointStartStopAction.Start, "");

                    var buffer2 = ecStartCVLConnect.GetXml();
                    _ecConnection.SendToRemote(buffer2);

                    Log(LogMsgSource.eUserLog, "constructor() - Waiting for EC to start CVL Connect...");

                    //Wait for CVL connect the start ...
                    var cnt = 0;
                    // The counter is checked before each wait of up to 1000 ms, so with no reply
                    // the waits run at cnt 0 to 9 and the loop breaks when cnt reaches 10, about
                    // ten seconds in all; it ends sooner if the event is set or the connection is
                    // lost.
                    while (_ecConnection.IsConnected2EndPoint())
                    {
                        if (cnt >= 10 || _cvlConnectStartupEvent.WaitOne(1000) == true)
                            break;
                        cnt++;
                    }
                }
                else
                {
                    Log(LogMsgSource.eErrLog, "constructor() - Failed to connected to EC");
                }
            }

            Log(LogMsgSource.eUserLog, "constructor() - Exiting");
        }

        /// <summary>
        /// Expects a root element with IP, Port and ConferenceId children; a missing element or a
        /// non-numeric Port or ConferenceId throws, which is caught and logged so the method
        /// returns false.
        /// </summary>
        private bool OpenEmailAttachment(string filepath)
        {
            try
            {
                Log(LogMsgSource.eUserLog, "OpenEmailAttachment() - opening the file...");
                byte[] fileBytes = File.ReadAllBytes(filepath);
                var strFile = Encoding.UTF8.GetString(fileBytes);

                var xmlLoad = XElement.Parse(strFile);

                _emailAttachment = new EmailAttachment();
                var childElement = xmlLoad.Element("IP");
                _emailAttachment.IP = childElement.Value;

                childElement = xmlLoad.Element("Port");
                _emailAttachment.Port = Convert.ToInt32(childElement.Value);

                childElement = xmlLoad.Element("ConferenceId");
                _emailAttachment.ConferenceId = Convert.ToInt32(childElement.Value);
                return true;
            }
            catch (Exception ex)
            {
                Log(LogMsgSource.eErrLog, "OpenEmailAttachment() threw exception: " + ex.Message + ";" + ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Only StartStopEndpointRespCmd is acted on, releasing the constructor's wait; every other
        /// command is just logged.
        /// </summary>
        private void EC_MessageHandler(byte[] msg, MessageHeaderData mhd)
        {
            switch (mhd.CommandId)
            {
                case CapSureRemoteCmd.StartStopEndpointRespCmd:
                    _cvlConnectStartupEvent.Set();
                    break;
                default:
                    Log(LogMsgSource.eUserLog, "EC_MessageHandler() - Unhandled message:" + mhd.CommandId);
                    break;
            }
        }

        /// <summary>
        /// Prefixes each message with the class name and does nothing when no log delegate was
        /// given.
        /// </summary>
        private void Log(LogMsgSource type, string message)
        {
            if (_logMethod != null)
                _logMethod(type, "EmailAdapter." + message);
        }
    }

    /// <summary>
    /// Holds the values OpenEmailAttachment reads from the XML file.
    /// </summary>
    internal class EmailAttachment
    {
        public string IP { get; set; }
        public int Port { get; set; }
        public int ConferenceId { get; set; }
    }
}
