/*
 * Carries a nonce string between endpoints. Init stores it with a NoStatus result, and GetXml
 * writes only the command ID and the nonce. InitfromXmlInternal reads the nonce back when the
 * command matches, so the status does not travel in the XML form.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class NonceMsg : BaseMessage<NonceMsg>
    {
        public string nonce;

        public NonceMsg()
        {
            CommandId = CapSureRemoteCmd.NonceMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            // Starts as an empty string, not null, until Init or XML parsing supplies a value.
            nonce = "";
        }

        public void Init(
            ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint,
            string _nonce)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // The string is stored as given; Init does not check it for null or length.
            nonce = _nonce;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;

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
                AddXmlElementLevel2(ref myDocument, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref myDocument, ref root, X_NONCE, nonce);

                xmlByteStream = XmlDocument2ByteArray(myDocument);
            }
            catch
            {
                xmlByteStream = null;
            }
            return xmlByteStream;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {

                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.NonceMsgCmd)
                {
                    // Read from the X_NONCE element that GetXml writes.
                    nonce = GetXmlValueString(abstracts, X_NONCE);
                }
                else
                {
                    // A mismatched command or an exception takes the failure path with Unknown
                    // endpoints and a Fail result; the nonce is not read on that path.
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
