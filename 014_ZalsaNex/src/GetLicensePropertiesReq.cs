/*
 * Request message with no payload of its own: it carries only a command id and a status,
 * serialized to XML or to a transport byte stream. Init sets the endpoints and resets the status
 * to NoStatus. InitfromXmlInternal reads the status back and falls back to Fail on a mismatched
 * command or a parse error.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetLicensePropertiesReq : BaseMessage<GetLicensePropertiesReq>
    {
        public GetLicensePropertiesReq()
        {
            CommandId = CapSureRemoteCmd.GetLicensePropertiesReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // A request has no outcome yet, so Init always clears the status.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        ////////////////
        //// XML
        ////////////////
        public override byte[] GetXml()
        {
            byte[] arr = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);

                // Only the command id and the status are written. Any exception returns null.
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());

                arr = XmlDocument2ByteArray(doc);
            }
            catch
            {
                arr = null;
            }

            return arr;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The id is stored before the comparison, so it is kept even when the command does
                // not match this type.
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetLicensePropertiesReqCmd)
                {
                    int iStatusResult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iStatusResult;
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
