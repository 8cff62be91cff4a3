/*
 * Request message asking to change a frequency setting; it carries a session token Guid and the
 * frequency as a string. Init fills both fields and clears the status to NoStatus. GetXml writes
 * the command id, status, token and frequency as XML, and InitfromXmlInternal reads the same keys
 * back. A wrong command id or any exception during that read marks the message Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ChangeMercuryFreqReq : BaseMessage<ChangeMercuryFreqReq>
    {
        /// <summary>
        /// Written with Guid.ToString, which gives the hyphenated 36-character form, and read back
        /// with GetXmlValueGuid.
        /// </summary>
        public Guid _SessionToken;
        /// <summary>
        /// Kept as text end to end. Nothing here parses or checks it as a number, so "44.1" is sent
        /// exactly as given.
        /// </summary>
        public string _freq;

        public ChangeMercuryFreqReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.ChangeMercuryFreqReqCmd;
            _SessionToken = Guid.Empty;
            _freq = "44.1";
        }


        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, Guid sessionToken, string freq)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _SessionToken = sessionToken;
            _freq = freq;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] rc = null;
            XmlDocument xml = null;
            XmlNode root = null;
            try
            {
                CreateInitialXml(ref xml, ref root);
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangeMercuryFreqReq>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangeMercuryFreqReq>.X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangeMercuryFreqReq>.X_TOKEN, _SessionToken.ToString());
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangeMercuryFreqReq>.X_FREQ, _freq);
                // Any failure while building yields null instead of a byte array.
                rc = XmlDocument2ByteArray(xml);
            }
            catch
            {
                rc = null;
            }

            return rc;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // Set from cmd before the check, so a mismatch still leaves the received command
                // id in place.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.ChangeMercuryFreqReqCmd)
                {
                    int intStatus = this.GetXmlValueInt(abstracts, ZalsaNex.BaseMessage<ChangeMercuryFreqReq>.X_STATUS);
                    // The enum cast accepts any integer, including values with no named result.
                    StatusResultId = (CapSureRemoteCmdResult)intStatus;
                    _SessionToken = this.GetXmlValueGuid(abstracts, ZalsaNex.BaseMessage<ChangeMercuryFreqReq>.X_TOKEN);
                    _freq = this.GetXmlValueString(abstracts, ZalsaNex.BaseMessage<ChangeMercuryFreqReq>.X_FREQ);
                }
                else
                {
                    // Wrong command for this type, so reset through the three-argument Init with a
                    // Fail status.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // The exception path ends in the same Fail state as a wrong command id.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
