/*
 * Represents a state-change notification made of an integer change id and three string parameters,
 * with JSON, XML and transport-stream forms. Init fills the fields and marks the notification
 * Success. InitFromJSON and InitfromXmlInternal read the same four fields back. XML for another
 * command, or a read error, resets the message to Unknown endpoints and the Fail result.
 */
using System;
using System.Xml;
using ZalsaNex.Utilities;
using System.Xml.Linq;


namespace ZalsaNex
{
    [Serializable]
    public class MercuryStateChangeNotif : BaseMessage<MercuryStateChangeNotif>
    {
        /// <summary>
        /// _stateChangeId is a plain int, so nothing in this class ties it to these five members or
        /// limits it to the range 0 to 4.
        /// </summary>
        public enum MercuryStateChangeMessages
        {
            MessageSendImageCrypto = 0,
            MessageSendStethType = 1,
            MessageShutdown = 2,
            MessageConnectionType = 3,
            MessageBufferSize = 4
        }

        public int _stateChangeId;
        /// <summary>
        /// The three parameters map to param1 to param3 in JSON and to X_TAG1 to X_TAG3 in XML, and
        /// they start out as empty strings.
        /// </summary>
        public String _param1;
        public String _param2;
        public String _param3;
        public MercuryStateChangeNotif()
        {
            //   Base mesage
            CommandId = CapSureRemoteCmd.MercuryStateChangeNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            //   This message
            _stateChangeId = 0;
            _param1 = "";
            _param2 = "";
            _param3 = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, int stateChangeId, string param1, string param2, string param3)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _stateChangeId = stateChangeId;
            _param1 = param1;
            _param2 = param2;
            _param3 = param3;
            // A notification is created as a finished event, so it is marked Success rather than
            // NoStatus.
            StatusResultId = CapSureRemoteCmdResult.Success;
        }

        public override byte[] GetTransportByteStream()
        { return GetByteStream(this); }

        public string GetJSON()
        {
            // The id is written as a bare number and the parameters inside quotes; id 2 with
            // parameters "a", "" and "" gives
            // {"stateChangeId":2,"param1":"a","param2":"","param3":""}.
            return
                "{" +
                   "\"stateChangeId\"" + ":" + _stateChangeId + "," +
                   "\"param1\"" + ":" + "\"" + _param1 + "\"" + "," +
                   "\"param2\"" + ":" + "\"" + _param2 + "\"" + "," +
                   "\"param3\"" + ":" + "\"" + _param3 + "\"" +
                "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool retVal = false;
            try
            {
                // Fields are assigned one after another, so a failure on a later member leaves the
                // earlier ones already updated while the method returns false.
                _stateChangeId = (int)((dynamic)json_o).stateChangeId;
                _param1 = (string)((dynamic)json_o).param1;
                _param2 = (string)((dynamic)json_o).param2;
                _param3 = (string)((dynamic)json_o).param3;
                retVal = true;
            }
            catch (Exception) { }
            return retVal;
        }

        public override byte[] GetXml()
        {
            byte[] retXml = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                // The element order is command id, status, change id, then the three parameters;
                // any exception gives null instead of a partial document.
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATECHANGEID, _stateChangeId.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_TAG1, _param1);
                AddXmlElementLevel2(ref doc, ref rootNode, X_TAG2, _param2);
                AddXmlElementLevel2(ref doc, ref rootNode, X_TAG3, _param3);
                retXml = XmlDocument2ByteArray(doc);
            }
            catch
            { retXml = null; }
            return retXml;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // CommandId is assigned first, and only a MercuryStateChangeNotifCmd payload has
                // its status, id and parameters read.
                if (CommandId == CapSureRemoteCmd.MercuryStateChangeNotifCmd)
                {
                    int result = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)result;
                    _stateChangeId = GetXmlValueInt(abstracts, X_STATECHANGEID);
                    _param1 = GetXmlValueString(abstracts, X_TAG1);
                    _param2 = GetXmlValueString(abstracts, X_TAG2);
                    _param3 = GetXmlValueString(abstracts, X_TAG3);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            { Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
        }

    }
}
