/*
 * Carries a notification with no payload of its own. The constructor fixes the command id, Init
 * sets the endpoints with a NoStatus result, and the XML form holds only the command id.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ReadyToSyncNotif : BaseMessage<ReadyToSyncNotif>
    {
        public ReadyToSyncNotif()
        {
            CommandId = CapSureRemoteCmd.ReadyToSyncNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(   ApplicationEndpoint sourceEndpoint, 
                            ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint      = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // There is no result argument, so Init always sets the status to NoStatus.
            StatusResultId      = CapSureRemoteCmdResult.NoStatus;
        }

        /*
        Byte Serialisation methods
        */
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /*
        XML Serialisation methods
        */
        public override byte[] GetXml()
        {
            byte[] xmlBuffer = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                // No status element is written, so a reader gets back only the command id.
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                xmlBuffer = XmlDocument2ByteArray(doc);
            }
            catch
            {
                xmlBuffer = null;
            }

            return xmlBuffer;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // With no payload, the only check is the command id. A mismatch or an exception
                // leads to a three-argument Init call with unknown endpoints and a Fail result,
                // not to the two-argument Init above.
                if (CommandId != CapSureRemoteCmd.ReadyToSyncNotifCmd)
                {
                    Init(   ApplicationEndpoint.Unknown,
                            ApplicationEndpoint.Unknown,
                           CapSureRemoteCmdResult.Fail
                           );
                }
            }
            catch
            {
                Init(   ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                       CapSureRemoteCmdResult.Fail
                       );
            }
        }


    }
}
