/*
 * Answers a user access request with a result status and a decimal profile key, in JSON and XML
 * form. The responder fills both values with Init and serializes; the receiver restores them
 * through InitFromJSON or, via the base class, InitfromXmlInternal. In JSON the status travels as
 * its integer under Result, while in XML it goes through the shared status element. Failed XML
 * parsing falls back to the three-argument Init with Fail, and GetXml returns null on error.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZalsaNex
{
    [Serializable]
    public class GetUserAccessResp : BaseMessage<GetUserAccessResp>
    {
        public GetUserAccessResp()
        {
            CommandId = CapSureRemoteCmd.GetUserAccessRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            pacsUserProfilePk = 0;
        }

        /// <summary>
        /// Unlike the request, the status is taken from the caller, because it carries the outcome.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, decimal pupPk)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;
            this.pacsUserProfilePk = pupPk;
        }
        public decimal pacsUserProfilePk;

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The enum is cast to int so the JSON holds a number. With a status whose underlying
            // value is 1 and a key of 7, the text is {"Result":1,"pacsUserProfilePk":7}.
            int sr = (int)StatusResultId;
            return "{\"Result\":" + sr + ",\"pacsUserProfilePk\":" + pacsUserProfilePk + "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // Reads Result before the key. If the key then fails, the new status stays set but
            // false is returned, so a false result can leave the object partly updated.
            base.InitFromJSON(json_o);
            bool rs = false;
            try
            {
               dynamic o = json_o;
               StatusResultId = (CapSureRemoteCmdResult)o.Result;
               pacsUserProfilePk = (decimal)o.pacsUserProfilePk;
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
                AddXmlElementLevel2(ref doc, ref envelopeNode, X_STATUS, StatusResultId2Str());
                // The key is passed to the element helper as a decimal rather than a string, and
                // it is read back with GetXmlValueDecimal.
                AddXmlElementLevel2(ref doc, ref envelopeNode, X_PACSUSERPROFILEPK, pacsUserProfilePk);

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
                // Only the response command fills the status and key; any other command takes the
                // fallback below.
                if (CommandId == CapSureRemoteCmd.GetUserAccessRespCmd)
                {
                    var resultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)resultId;
                    pacsUserProfilePk = GetXmlValueDecimal(abstracts, X_PACSUSERPROFILEPK);
                }
                else
                {
                    // A mismatched command calls the base Init with Unknown endpoints and the Fail
                    // result and leaves the key as it was.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Reached on any read error. The status may already hold the newly read value
                // before the fallback runs.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
