/*
 * Models a response to the UpdateInst2 command whose only payload is a status result. It can be
 * serialized to a transport byte stream, to JSON or to XML, and rebuilt from JSON or XML. The
 * constructor sets the expected command id, which the XML reader compares against. Both readers
 * fill StatusResultId, and the XML reader falls back to a Fail status on mismatch or error.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class UpdateInst2Resp : BaseMessage<UpdateInst2Resp>
    {
        public UpdateInst2Resp()
            : base()
        {
            // The XML reader checks incoming commands against this value.
            CommandId = CapSureRemoteCmd.UpdateInst2RespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        // JSON format == {"Result":XX}
        public string GetJSON()
        {
            int ret_id = (int)StatusResultId;
            // The enum is written as its integer, so a status whose numeric value is 3 becomes
            // {"Result":3}.
            string JsonStr = "{" + "\"Result\":" + ret_id + "}";

            return JsonStr;
        }

        public override bool InitFromJSON(object json_o)
        {
            // Base initialization runs first, and its outcome does not affect the returned flag.
            base.InitFromJSON(json_o);
            bool init_ok = false;
            try
            {
                // Dynamic access throws at runtime when Result is missing or cannot be converted,
                // and the catch turns that into false.
                StatusResultId = (CapSureRemoteCmdResult)(((dynamic)json_o).Result);
                init_ok = true;
            }
            catch (Exception)
            {
                init_ok = false;
            }
            return init_ok;
        }

        public override byte[] GetXml()
        {
            byte[] byteStrXmlContent = null;
            XmlDocument docXmlContent = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref docXmlContent, ref root);

                AddXmlElementLevel2(ref docXmlContent, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref docXmlContent, ref root, X_STATUS, StatusResultId2Str());

                // Any exception while building or converting the document returns null rather than
                // partial bytes.
                byteStrXmlContent = XmlDocument2ByteArray(docXmlContent);
            }
            catch
            {
                byteStrXmlContent = null;
            }

            return byteStrXmlContent;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // only get value if we have cmd == cmd_result
                if (CommandId == CapSureRemoteCmd.UpdateInst2RespCmd)
                {
                    // these are standard assignments
                    int status_val = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status_val;
                }
                else
                {
                    // Any other command id marks the message as failed, with unknown endpoints.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Read errors, such as a missing or non-integer status, take the same failure
                // path.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
            return;
        }
    }
}
