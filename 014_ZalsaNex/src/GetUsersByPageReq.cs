/*
 * Builds and parses a paged user-list request that carries an institution key, a page size, a page
 * number and a subscription id. The constructor sets the command id and unknown endpoints. Init
 * fills the payload and resets the status to NoStatus. The four values can be written as a
 * hand-built JSON string, as XML after the command id and status, or as a base-class byte stream.
 * They are read back from a dynamic JSON object or an XML element, and each writer and reader pair
 * must agree on key names and tag mapping for a round trip to restore the fields.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetUsersByPageReq : BaseMessage<GetUsersByPageReq>
    {
        public decimal institutionPk;
        public int Quantity;
        public int Page;
        public int SubscriptionID = 0;

        public GetUsersByPageReq()
        {
            CommandId = CapSureRemoteCmd.GetUsersByPageReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // The institution key starts at -1, and Quantity and Page start at zero, until Init or
            // one of the parsers assigns them.
            institutionPk = -1;
            Quantity = 0;
            Page = 0;
            SubscriptionID = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            decimal instPk, int quantity, int page, int subscriptionID)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            institutionPk = instPk;
            Quantity = quantity;
            Page = page;
            SubscriptionID = subscriptionID;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            var msg = "{";
            // These keys must match the member names InitFromJSON reads, so the key is InstPk
            // rather than the field name.
            msg = msg + "\"InstPk\":" + institutionPk + ",";
            msg = msg + "\"Quantity\":" + Quantity + ",";
            msg = msg + "\"Page\":" + Page + ",";
            msg = msg + "\"SubscriptionID\":" + SubscriptionID;
            msg = msg + "}";
            return msg;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // The base reads its own members first. Each cast then throws if its member is missing
            // or not convertible, and the catch returns false while keeping any fields assigned
            // before the failure.
            base.InitFromJSON((object)json_o);

            var bRet = false;

            try
            {
                institutionPk = (decimal)json_o.InstPk;
                Quantity = (int)json_o.Quantity;
                Page = (int)json_o.Page;
                SubscriptionID = (int)json_o.SubscriptionID;
                bRet = true;
            }
            catch (Exception )
            {
            }

            return bRet;
        }

        public override byte[] GetXml()
        {
            byte[] bRet = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_PK, institutionPk);
                // The generic tags map by position: TAG1 is Quantity, TAG2 is Page and TAG3 is
                // SubscriptionID, the same mapping InitfromXmlInternal reads.
                AddXmlElementLevel2(ref doc, ref rootNode, X_TAG1, Quantity);
                AddXmlElementLevel2(ref doc, ref rootNode, X_TAG2, Page);
                AddXmlElementLevel2(ref doc, ref rootNode, X_TAG3, SubscriptionID);
                bRet = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any exception while building gives null instead of a partial array, so callers
                // must check for null.
                bRet = null;
            }

            return bRet;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only this message's own command id fills the payload. Any other id, or an
                // exception while reading, calls the three-argument Init with unknown endpoints
                // and a Fail status.
                if (CommandId == CapSureRemoteCmd.GetUsersByPageReqCmd)
                {
                    var resultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult) resultId;
                    institutionPk = GetXmlValueDecimal(abstracts, X_PK);
                    Quantity = GetXmlValueInt(abstracts, X_TAG1);
                    Page = GetXmlValueInt(abstracts, X_TAG2);
                    SubscriptionID = GetXmlValueInt(abstracts, X_TAG3);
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
