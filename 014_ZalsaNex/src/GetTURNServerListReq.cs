/*
 * Defines a request asking for the TURN server list; it has no payload beyond the command and
 * status. It can be written and read both as XML, where only the command and status elements
 * appear, and as JSON, where the body is an empty object. Init only sets the endpoints and resets
 * the status to NoStatus. InitfromXmlInternal restores the status from the status element when the
 * command matches.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZalsaNex
{
    [Serializable]
    public class GetTURNServerListReq : BaseMessage<GetTURNServerListReq>
    {
        // No real content
        public GetTURNServerListReq()
        {
            CommandId = CapSureRemoteCmd.GetTURNServerListReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Turns an audio type into its underlying integer as text, so a member whose value is 3
        /// becomes "3".
        /// </summary>
        private string ClearStethAudioType2Str(ClearStethAudioType audioType)
        {
            return ((int)audioType).ToString();
        }

        /// <summary>
        /// Returns an empty JSON object because the request has no fields to send, and InitFromJSON
        /// likewise reads nothing.
        /// </summary>
        public string GetJSON()
        {
            return "{}";
        }

        /// <summary>
        /// Runs the base parsing and ignores its return value. The try body cannot throw, so
        /// whenever the base call returns, this returns true regardless of what json_o holds.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool rs = false;
            try
            {
                // empty on purpose
                rs = true;
            }
            catch (Exception)
            {
            }
            return rs;
        }
        public override byte[] GetXml()
        {
            byte[] myByteStream = null;
            XmlDocument doc = null;
            XmlNode envelopeNode = null;
            try
            {
                CreateInitialXml(ref doc, ref envelopeNode);

                AddXmlElementLevel2(ref doc, ref envelopeNode, X_COMMAND_ID, CommandId2Str());
                // The XML carries only these two elements, which matches the empty JSON form.
                AddXmlElementLevel2(ref doc, ref envelopeNode, X_STATUS, StatusResultId2Str());
                myByteStream = XmlDocument2ByteArray(doc);
            }
            catch
            {
                myByteStream = null;
            }
            return myByteStream;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // A matching command restores only the status, since there is nothing else to
                // read.
                if (CommandId == CapSureRemoteCmd.GetTURNServerListReqCmd)
                {
                    var resultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)resultId;
                }
                else
                {
                    // A mismatched command calls the base Init with Unknown endpoints and the Fail
                    // result.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Reached when the status element is missing or not an integer. It applies the
                // same fallback as a mismatched command.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
