/*
 * Announces that a concurrent connection has been set up and which audio connection type it uses,
 * with no address data. Init fills the endpoints and the type and marks the status NoStatus.
 * GetXml writes command id, status and type, and InitfromXmlInternal reads them back. A failed
 * build returns null, and a wrong command id or a failed read sets a Fail status.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class ConcurrentConnectionEstMsg : BaseMessage<ConcurrentConnectionEstMsg>
    {
        public ConcurrentConnectionEstMsg()
        {
            CommandId = DraneRenRemoteCmd.ConcurrentConnectionEstMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // NotSelected stays in place until Init or the XML reader sets a type.
            _connectionType = AudioConnectionType.NotSelected;
        }
        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, AudioConnectionType connectionType)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _connectionType = connectionType;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
   
        private string AudioConnectionType2Str(AudioConnectionType connType)
        {
            // The enum goes out as its integer value, so a member with value 2 becomes "2", which
            // GetXmlValueInt parses on the way back.
            return ((int)connType).ToString();
        }
        public override byte[] GetXml()
        {
            byte[] byteArrayOut = null;
            XmlDocument messageDoc = null;
            XmlNode froot = null;
            try
            {
                CreateInitialXml(ref messageDoc, ref froot);
                AddXmlElementLevel2(ref messageDoc, ref froot, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref messageDoc, ref froot, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref messageDoc, ref froot, X_CONNECTIONTYPE, AudioConnectionType2Str(_connectionType));

                byteArrayOut = XmlDocument2ByteArray(messageDoc);
            }
            catch
            {
                byteArrayOut = null;
            }
            return byteArrayOut;
        }
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.ConcurrentConnectionEstMsgCmd)
                {
                    int statusId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)statusId;
                    // The integer is cast straight to the enum, so a number with no matching
                    // member is kept rather than rejected.
                    _connectionType =  (AudioConnectionType)GetXmlValueInt(abstracts, X_CONNECTIONTYPE);
                }
                else
                {
                    // Calls the base three-argument Init explicitly; this line does not reset the
                    // connection type.
                    base.Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown,
                    DraneRenRemoteCmdResult.Fail);
            }
        }

        public AudioConnectionType _connectionType;
    }
}
