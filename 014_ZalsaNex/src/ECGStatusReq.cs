/*
 * Status request with no payload. Init sets both endpoints and resets the status to NoStatus
 * before sending. The message serializes either to the binary stream or to XML holding just the
 * command id and status. InitfromXmlInternal reads the status back when the command matches, and
 * no JSON form is declared here.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ECGStatusReq : BaseMessage<ECGStatusReq>
    {
        public ECGStatusReq()
        {
            CommandId           = CapSureRemoteCmd.ECGStatusReqCmd;
            SourceEndpoint      = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        // message request procedure
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint      = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // NoStatus marks a request that has no result yet. Its text form is what GetXml writes
            // as the status element.
            StatusResultId      = CapSureRemoteCmdResult.NoStatus;
        }

        // Binary **************************************
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        // XML *************************
        public override byte[] GetXml()
        {
            byte[] retVal = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                CreateInitialXml(ref doc, ref commandNode);
                // Two elements only, and an exception while building returns null rather than
                // partial bytes.
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                retVal = XmlDocument2ByteArray(doc);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        // **********************************
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Any other command id, or a throw while reading the status integer, falls back to
                // Init with Fail. The integer becomes the enum without any check that it names a
                // member.
                if (CommandId == CapSureRemoteCmd.ECGStatusReqCmd)
                {
                    int temp = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId  = (CapSureRemoteCmdResult)temp;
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
