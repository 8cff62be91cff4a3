/*
 * Carries a user key plus an institution name and key as a message tagged with the
 * GetGroupsByI2ReqCmd command id, and converts it to and from three forms. The constructor sets
 * empty defaults and Unknown endpoints, and Init then fills in the endpoints and values before
 * sending. GetJSON pairs with InitFromJSON and GetXml with InitfromXmlInternal, so a field added
 * on one side must be added on its partner.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetGroupsByI2Req : BaseMessage<GetGroupsByI2Req>
    {
        public string institutionName;
        public decimal institutionPk;
        public decimal UserPk;

        public GetGroupsByI2Req()
        {
            this.CommandId = CapSureRemoteCmd.GetGroupsByI2ReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this.institutionName = "";
            this.institutionPk = 0;
            this.UserPk = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, String instName, decimal instPk, decimal userPk)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.institutionName = instName;
            this.institutionPk = instPk;
            this.UserPk = userPk;
            // Status is reset to NoStatus on each Init, and GetXml still writes it under X_STATUS.
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The name is percent-escaped so a quote in it cannot end the JSON string early; for
            // example a"b becomes a%22b, which InitFromJSON turns back with UnescapeDataString. A
            // null name is sent as an empty string.
            return "{\"UserPk\":" + UserPk + ",\"InstPk\":" + institutionPk + ",\"InstName\":\"" + Uri.EscapeDataString(institutionName ?? "") + "\"}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base class reads its own fields first. After that, a missing member or a failed
            // cast throws and the method returns false, while fields assigned before the failure
            // keep their new values.
            base.InitFromJSON(json_o);

            bool b = false;

            try
            {
                dynamic json = json_o;
                UserPk = (decimal)json.UserPk;
                institutionPk = (decimal)json.InstPk;
                institutionName = Uri.UnescapeDataString((string)json.InstName ?? "");

                b = true;
            }
            catch (Exception e)
            {
            }

            return b;
        }

        public override byte[] GetXml()
        {
            byte[] msg_b = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                // Step 1 - create XmlDocument, create a declaration, and a document node
                // 'doc' and 'commandNode' are returned from this call.
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_INSTITUTIONNAME, institutionName);
                AddXmlElementLevel2(ref doc, ref commandNode, X_PK, institutionPk.ToString());
                AddXmlElementLevel2(ref doc, ref commandNode, X_USER, UserPk.ToString());

                // Finally, save the document into a memory stream
                msg_b = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Callers get null rather than partial bytes when any step throws.
                msg_b = null;
            }

            return msg_b;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // Fields are parsed only when the incoming command matches this type's command.
                // Any other command, or any exception while parsing, falls back to the
                // three-argument Init with Fail status.
                this.CommandId = cmd;
                if (this.CommandId == CapSureRemoteCmd.GetGroupsByI2ReqCmd)
                {
                    int result = GetXmlValueInt(abstracts, X_STATUS);
                    // The status arrives as an integer and is cast straight to the enum, so an
                    // unknown number is kept as an undefined enum value rather than rejected.
                    this.StatusResultId = (CapSureRemoteCmdResult)result;
                    this.institutionName = GetXmlValueString(abstracts, X_INSTITUTIONNAME);
                    this.institutionPk = GetXmlValueDecimal(abstracts, X_PK);
                    this.UserPk = GetXmlValueDecimal(abstracts, X_USER);
                }
                else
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
