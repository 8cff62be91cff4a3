/*
 * Request message that carries one instance key, InstPk, for the GetInstAttrReqCmd command and
 * converts it to and from the transport byte stream, a one-field JSON object and an XML command
 * element. A sender uses the constructor, then Init, then one of the output methods. A receiver
 * runs InitFromJSON or the XML parser, and only the XML parser also restores the status.
 */
using System;
using System.Xml.Linq;


using System.Runtime.Serialization.Json;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class GetInstAttrReq : BaseMessage<GetInstAttrReq>
    {
        public decimal InstPk; //specific ID

        public GetInstAttrReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            CommandId = CapSureRemoteCmd.GetInstAttrReqCmd;
            InstPk = decimal.MinusOne; // -1
        }
        //!Initialize object with command parameters.
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal instpk)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Init resets StatusResultId to NoStatus, so a reused request doesn't keep an earlier
            // result.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            InstPk = instpk;
        }
        public override byte[] GetTransportByteStream()
        {
            byte[] buf;
            buf = GetByteStream(this as BaseMessage<GetInstAttrReq>);
            return buf;
        }

        public string GetJSON()
        {
            // InstPk is written as a bare number, so a fresh object gives {"InstPk":-1}.
            string json = "{" + "\"InstPk\":" + InstPk + "}";
            return json;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool ret = false;

            try
            {
                dynamic json = json_o;
                // Only InstPk is read, and the base call's return is ignored. Any exception from
                // the dynamic access or the cast makes the method return false and leaves InstPk
                // as it was.
                InstPk = (decimal)json.InstPk;
                

                ret = true;
            }
            catch (System.Exception)
            {
            }

            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] byteArray = null;

            XmlDocument doc = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                // X_PK holds the instance key here, the same tag the group request uses for its
                // group key; the parser tells them apart by command id.
                AddXmlElementLevel2(ref doc, ref commandNode, X_PK, InstPk);

                byteArray = XmlDocument2ByteArray(doc);
            }
            catch
            {
                byteArray = null;
            }
            return byteArray;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // A mismatched command id, or a failure reading status or key, falls back to Init
                // with Unknown endpoints and the Fail result.
                if (CommandId == CapSureRemoteCmd.GetInstAttrReqCmd)
                {

                    int statusid = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusid;

                    InstPk = GetXmlValueDecimal(abstracts, X_PK);
                    

                }
                else
                {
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
