/*
 * Builds and reads the request to open the card reader, which carries a status but no other data.
 * Init sets the endpoints and a NoStatus result. GetXml writes the command ID and that status, and
 * InitfromXmlInternal reads the status back only when the command ID matches. The JSON form is an
 * empty object and adds nothing to what the base class handles.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;


namespace ZalsaNex
{
    [Serializable]
    public class OpenCardReaderReq : BaseMessage<OpenCardReaderReq>
    {
        public OpenCardReaderReq()
        : base()
        {
            CommandId = CapSureRemoteCmd.OpenCardReaderReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Unlike the product configuration request, this request writes its status into the
            // XML, so NoStatus is sent explicitly.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            return "{}";
        }
        /// <summary>
        /// Reads nothing of its own and returns true once the base call has returned.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool result = false;

            try
            {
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
                responseByteArray = XmlDocument2ByteArray(doc);
            }
            catch
            {
                responseByteArray = null;
            }

            return responseByteArray;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {

                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.OpenCardReaderReqCmd)
                {
                    // The status arrives as an integer and is cast straight to the enum, so a
                    // number with no named value is kept unchanged.
                    int statusIntValue = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusIntValue;
                }
                else
                {
                    // A different command turns into a Fail result with Unknown endpoints through
                    // the three-argument Init, and a read error does the same in the catch.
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
