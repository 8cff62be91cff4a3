/*
 * Builds and reads the response to opening the card reader: a result status plus whether a card is
 * connected. Both values travel as JSON, with Result and IsCardConnected members. They also travel
 * as XML, with status and connected elements after the command ID. Both readers set the status
 * before the flag, so a failure on the flag leaves the new status in place.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ZalsaNex
{
    [Serializable]
    public class OpenCardReaderResp : BaseMessage<OpenCardReaderResp>
    {
        /// <summary>
        /// The constructor does not set this field, so a new instance reports false until Init or a
        /// parser sets it.
        /// </summary>
        public bool IsCardConnected;
        public OpenCardReaderResp()
        : base()
        {
            CommandId = CapSureRemoteCmd.OpenCardReaderRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }
        /// <summary>
        /// The parameter has the same name as the field, which is why the field is assigned through
        /// this.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, 
            CapSureRemoteCmdResult statusResultId, bool IsCardConnected
            )
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            this.IsCardConnected = IsCardConnected;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int stausIntValue = (int)StatusResultId;
            // bool.ToString gives "True" or "False", and ToLower turns that into a JSON literal.
            // For example, result 0 with a card gives {"Result":0,"IsCardConnected":true}.
            return "{\"Result\":" + stausIntValue + ",\"IsCardConnected\":" + IsCardConnected.ToString().ToLower() + "}";
        }
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool result = false;

            try
            {
                dynamic extendedObject = json_o;

                StatusResultId = (CapSureRemoteCmdResult)extendedObject.Result;

                // If the value cannot be converted to bool, the cast throws. The catch then makes
                // the method return false.
                IsCardConnected = (bool)extendedObject.IsCardConnected;
                
                result = true;

            }
            catch (Exception)
            {
            }
            return result;
            
        }
        public override byte[] GetXml()
        {
            byte[] responseByteArray = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_ISCONNECTED, IsCardConnected);
                responseByteArray = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // A null result tells the caller that some step of building the document threw.
                responseByteArray = null;
            }

            return responseByteArray;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {

                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.OpenCardReaderRespCmd)
                {
                    int statusIntValue = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusIntValue;
                    IsCardConnected = GetXmlValueBool(abstracts, X_ISCONNECTED);
                }
                else
                {
                    // A mismatched command and a read error both end in the three-argument Init
                    // with Unknown endpoints and a Fail result.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }

            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
