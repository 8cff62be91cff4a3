/*
 * Carries a numeric server id and a byte signature for the set-server-id command. Init or the XML
 * reader fills the two fields. GetXml writes the command id, the id and the signature as Base64
 * text, and InitfromXmlInternal reverses that when the incoming command id matches. No status
 * element is written or read in this message. A mismatched command id or any parse failure resets
 * the message through the inherited three-argument Init, whose parameters differ from this class's
 * four-argument Init.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class SetServerIDMsg : BaseMessage<SetServerIDMsg>
    {
        /// <summary>
        /// Starts at -1 from the constructor, and it is written and read as an integer element.
        /// </summary>
        public int serverID;
        /// <summary>
        /// Starts as an empty array. Init stores the caller's array reference, so later changes the
        /// caller makes to that array appear in the next GetXml.
        /// </summary>
        public byte[] signature;

        // CTOR
        public SetServerIDMsg()
        {
            CommandId = CapSureRemoteCmd.SetServerIDMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            serverID = -1;
            signature = new byte[0];
        }

        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, 
            int id, byte[] _signature)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;

            // Instance data
            serverID = id;
            signature = _signature;
            // Init always resets the status to NoStatus, even though this message's XML carries no
            // status element.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;

            // create root
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_IDENTIFIER, serverID);

                // A null signature is sent as an empty string, and the reader turns an empty
                // string into a zero-length array. A null signature therefore comes back from a
                // round trip as an empty array.
                string signatureString = "";
                if (signature != null)
                {
                    signatureString = Convert.ToBase64String(signature);
                }
                AddXmlElementLevel2(ref doc, ref commandNode, X_BYTES, signatureString);

                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret = null;
            } // end try-catch

            // done.
            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.SetServerIDMsgCmd)
                {
                    serverID = GetXmlValueInt(abstracts, X_IDENTIFIER);
                    string signatureString = GetXmlValueString(abstracts, X_BYTES);
                    if (!string.IsNullOrEmpty(signatureString))
                    {
                        // FromBase64String throws a FormatException on text that is not valid
                        // Base64, and the catch turns that into the Fail reset. By that point
                        // serverID already holds the newly read value.
                        signature = Convert.FromBase64String(signatureString);
                    }
                    else
                    {
                        signature = new byte[0];
                    }
                }
                else
                {
                    // With a non-matching command id the payload fields keep their earlier values,
                    // apart from whatever the three-argument Init changes.
                    this.Init(ApplicationEndpoint.Unknown, 
                              ApplicationEndpoint.Unknown, 
                              CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, 
                          ApplicationEndpoint.Unknown, 
                          CapSureRemoteCmdResult.Fail);
            } // end try-catch
        } // end InitfromXml
    }
}
