/*
 * Defines a refresh command with no payload beyond its endpoints. The constructor stamps the
 * DoRefreshMsg command ID, Init sets the endpoints, GetTransportByteStream hands the object to the
 * base serializer, and the XML path writes and checks only the command ID.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class DoRefreshMsg : BaseMessage<DoRefreshMsg>
    {
        public DoRefreshMsg()
        {
            CommandId = CapSureRemoteCmd.DoRefreshMsg;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(
            ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] xmlByteStream = null;
            System.Xml.XmlDocument myDocument = null;
            System.Xml.XmlNode root = null;
            try
            {
                CreateInitialXml(ref myDocument, ref root);
                // Only the command ID goes into the XML form; endpoints and status are not carried
                // in it.
                AddXmlElementLevel2(ref myDocument, ref root, X_COMMAND_ID, CommandId2Str());

                xmlByteStream = XmlDocument2ByteArray(myDocument);
            }
            catch
            {
                // Any failure while building the document yields null instead of an exception, so
                // callers must check for null.
                xmlByteStream = null;
            }
            return xmlByteStream;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {

                CommandId = cmd;
                // Any other command falls back to the three-argument Init with Unknown endpoints
                // and a Fail result. The same happens if anything above throws.
                if (CommandId != CapSureRemoteCmd.DoRefreshMsg)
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
