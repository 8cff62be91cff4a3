using System;

namespace ZalsaNex
{
    [Serializable]

    /// <summary>
    /// E3 sends this message to CapSure to indicate that
    /// CapSure should start/stop recording video using the 
    /// capture card.
    /// </summary>
    public class E3RecordMsg : BaseMessage<E3RecordMsg>
    {
        /// <summary>
        /// State of the Elvevan Capture (recording) device
        /// </summary>
        public bool state;

        /// <summary>
        /// Constructor
        /// </summary>
        public E3RecordMsg()
        {
            CommandId = CapSureRemoteCmd.E3RecordMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Recording defaults to off until Init or a parse sets it.
            state = false;
        }

        /// <summary>
        /// Initialize the object
        /// </summary>
        /// <param name="sourceEndpoint">Eclipse Is calling CapSure</param>
        /// <param name="destinationEndpoint">Destination endpoint for message</param>
        /// <param name="s">State of the Elvevan Capture (recording) device</param>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool s)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            state = s;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Prepare the remote message in bytearray format for network transport
        /// </summary>
        /// <returns>Byte array containing the message</returns>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Prepare the reply message for Elvevan to be JSON
        /// Elvevan uses JSON but this is not part of the CapSure network message
        /// </summary>
        /// <returns>JSON message for TM</returns>
        public string GetJSON()
        {
            // Boolean.ToString gives "True" or "False", so it is lowercased to form the JSON
            // literals true and false.
            var ret = "{\"state\":" + state.ToString().ToLower() + "}";
            return ret;
        }

        /// <summary>
        /// Initialize the message from parsed JSON
        /// </summary>
        /// <param name="json_o">Parsed JSON object</param>
        /// <returns>Success, if true</returns>
        public override bool InitFromJSON(dynamic json_o)
        {
            // The base part is applied first, so it may be changed even when this returns false.
            base.InitFromJSON((object)json_o);

            bool ret = false;
            try
            {
                // A missing or non-boolean state throws through the dynamic binder into the catch,
                // keeping the previous state and returning false.
                state = json_o.state;
                ret =true;
            }
            catch(Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Prepare the remote message into XML format
        /// </summary>
         /// <returns>XML message in ByteArray format</returns>
        public override byte[] GetXml()
        {
            byte[] ret = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref doc, ref commandNode);
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATE, state);
                ret = XmlDocument2ByteArray(doc);
            }
            catch (Exception)
            {
                // Any failure while building the XML yields null, never a partial array.
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Initial the command object from network Xml Data
        /// </summary>
        /// <param name="abstracts">Root command element of XML data</param>
        /// <param name="cmd">Command identifier</param>
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // A command id other than E3RecordMsgCmd resets the message to a failed state
                // instead of reading state.
                if (CommandId == CapSureRemoteCmd.E3RecordMsgCmd)
                {
                    int StatusVal = GetXmlValueInt(abstracts, X_STATUS);
                    // The raw integer is cast to the enum with no range check.
                    StatusResultId = (CapSureRemoteCmdResult)StatusVal;

                    state = GetXmlValueBool(abstracts, X_STATE);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch (Exception)
            {
                // Parse exceptions and a wrong command id both end in the same failed state.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
