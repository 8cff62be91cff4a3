/*
 * Represents a state notification carrying one boolean flag. It is converted to XML bytes and the
 * base transport stream and is restored from XML. No JSON methods are defined in this class. XML
 * for another command, or an error while reading it, resets the message to Unknown endpoints and
 * the Fail result.
 */
using System;
using System.Xml;
using ZalsaNex.Utilities;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class MercuryStateNotif : BaseMessage<MercuryStateNotif>
    {
        public bool _stethescopeEnabled;

        public MercuryStateNotif()
        {
            //   Base mesage
            CommandId = CapSureRemoteCmd.MercuryStateNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            //   This message
            _stethescopeEnabled = false;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool stethescopeEnabled)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _stethescopeEnabled = stethescopeEnabled;
            // As with the request messages, Init starts the status at NoStatus.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        { return GetByteStream(this); }

        private string DeviceStatus2Str(DeviceStatusEnum deviceStatus)
        {
            return ((int)deviceStatus).ToString();
        }

        public override byte[] GetXml()
        {
            byte[] retXml = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                // The boolean overload of AddXmlElementLevel2 writes the flag, and
                // InitfromXmlInternal reads it back with GetXmlValueBool.
                AddXmlElementLevel2(ref doc, ref rootNode, X_STETHENABLED, _stethescopeEnabled);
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
                // CommandId takes the incoming command before the check, and only a
                // MercuryStateNotifCmd payload has its status and flag read.
                if (CommandId == CapSureRemoteCmd.MercuryStateNotifCmd)
                {
                    int result = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)result;
                    _stethescopeEnabled = GetXmlValueBool(abstracts, X_STETHENABLED);
                }
                else
                { Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
            }
            catch
            { Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
        }
    }
}
