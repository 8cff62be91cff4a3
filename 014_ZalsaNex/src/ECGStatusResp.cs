/*
 * Status response carrying only its command id and status result. The constructor fixes the
 * command id and leaves both endpoints unknown. No Init of its own is declared, so setting
 * endpoints and status relies on base-class members. GetXml writes both values and
 * InitfromXmlInternal restores the status when the command matches.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ECGStatusResp : BaseMessage<ECGStatusResp>
    {
        public ECGStatusResp()
        {
            CommandId           = CapSureRemoteCmd.ECGStatusRespCmd;
            SourceEndpoint      = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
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
                // Any exception while building returns null rather than partial XML.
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
                // Only the status response command is parsed. A mismatch or a failed read falls
                // back to the three-argument Init with Fail.
                if (CommandId == CapSureRemoteCmd.ECGStatusRespCmd)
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
