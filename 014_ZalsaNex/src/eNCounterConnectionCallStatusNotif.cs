using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// Notification that a call started or ended (the hub's call status).
    /// </summary>
    [Serializable]
    public class eNCounterConnectionCallStatusNotif : BaseMessage<eNCounterConnectionCallStatusNotif>
    {
        /// <summary>
        /// Defaults to false, so an uninitialised notification reads as no call in progress.
        /// </summary>
        public bool _isOnCall;

        public eNCounterConnectionCallStatusNotif() : base()
        {
            CommandId = CapSureRemoteCmd.eNCounterConnectionCallStatusNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _isOnCall = false;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, bool isOnCall)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _isOnCall = isOnCall;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Element order is command id, status, then the call flag; returns null if any step
        /// throws.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] bb = null;

            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<eNCounterConnectionCallStatusNotif>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<eNCounterConnectionCallStatusNotif>.X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<eNCounterConnectionCallStatusNotif>.X_ISONCALL, _isOnCall);
                bb = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bb = null;
            }
            return bb;
        }

        /// <summary>
        /// A mismatched command id or parse error sets Unknown endpoints and Fail, leaving
        /// _isOnCall as it was.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.eNCounterConnectionCallStatusNotifCmd)
                {
                    int iCmdResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iCmdResultId;
                    _isOnCall = GetXmlValueBool(abstracts, X_ISONCALL);
                }
                else
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
