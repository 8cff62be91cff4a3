/*
 * Notifies that a video session ended, carrying only a command id and status under
 * VideoTerminatedNotifCmd. GetXml writes those two elements. InitfromXmlInternal reads the status
 * back when the command id matches. Otherwise, or on any exception, it calls Init with Unknown
 * endpoints and a Fail result. The class declares no Init or JSON methods of its own.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class VideoTerminatedNotif : BaseMessage<VideoTerminatedNotif>
    {
        public VideoTerminatedNotif()
            : base()
        {
            CommandId = CapSureRemoteCmd.VideoTerminatedNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] retValue = null;
            XmlDocument xmlDoc = null;
            XmlNode rootNode = null;

            try
            {
                // Any exception while building the document is swallowed and the method returns
                // null, so callers must check for null rather than catch.
                CreateInitialXml(ref xmlDoc, ref rootNode);

                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STATUS, StatusResultId2Str());
                retValue = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                retValue = null;
            }

            return retValue;
        }

      

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.VideoTerminatedNotifCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    // An integer with no named value still casts to CapSureRemoteCmdResult without
                    // error.
                    StatusResultId = (CapSureRemoteCmdResult)status;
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
