/*
 * Carries a request that names a user and an institution, and converts it to and from a binary
 * transport stream, a JSON string and an XML document. A sender creates it with the parameterless
 * constructor, which sets the command id and empty strings, then fills it with Init. The receiving
 * side rebuilds it through InitFromJSON or through InitfromXmlInternal. The two string fields are
 * the whole payload and appear in every format.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class GetUserPkReq : BaseMessage<GetUserPkReq>
    {
        /// <summary>
        /// Given a user name and institution name, get the pk of that user
        /// </summary>
        public string userName; public string institutionName;

        public GetUserPkReq()
        {
            CommandId = CapSureRemoteCmd.GetUserPkReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            userName = ""; institutionName = "";
        }

        /// <summary>
        /// The argument order is institution before user, the reverse of the field declarations.
        /// The status is set to NoStatus because a request carries no result.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
                         string institutionN, string userN)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            institutionName = institutionN; userName = userN;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            return;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Each value is percent-encoded with Uri.EscapeDataString so that quotes or spaces cannot
        /// break the hand-built JSON; for example "Ann Lee" becomes "Ann%20Lee". A null field makes
        /// EscapeDataString throw, and the constructor's empty strings prevent that for an unfilled
        /// message.
        /// </summary>
        public string GetJSON()
        {
            return
            "{\"userName\":\"" + Uri.EscapeDataString(userName) +
            "\",\"institutionName\":\"" + Uri.EscapeDataString(institutionName) + "\"}";
        }
        /// <summary>
        /// Returns false if either property is missing or cannot be cast to a string. A userName
        /// read before the failure stays assigned.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ret_val = false;
            try
            {
                userName = Uri.UnescapeDataString((string)json_o.userName);
                institutionName = Uri.UnescapeDataString((string)json_o.institutionName);
                ret_val = true;
            }
            catch (Exception) { return ret_val; }
            return ret_val;
        }

        /// <summary>
        /// Returns null instead of throwing if any step of building the document fails.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] ret = null;
            System.Xml.XmlDocument xml_doc = null; System.Xml.XmlNode xml_sn = null;
            try
            {
                CreateInitialXml(ref xml_doc, ref xml_sn);
                AddXmlElementLevel2(ref xml_doc, ref xml_sn, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xml_doc, ref xml_sn, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xml_doc, ref xml_sn, X_INSTITUTION, institutionName);
                AddXmlElementLevel2(ref xml_doc, ref xml_sn, X_USERNAME, userName);
                ret = XmlDocument2ByteArray(xml_doc);
            }
            catch { ret = null; }
            return ret;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Fields are filled only when the command id matches this message type. Any other
                // id, or a failed read, goes to the inherited three-argument Init with status
                // Fail.
                if (CommandId == CapSureRemoteCmd.GetUserPkReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    institutionName = GetXmlValueString(abstracts, X_INSTITUTION);
                    userName = GetXmlValueString(abstracts, X_USERNAME);
                }
                else
                { Init(ApplicationEndpoint.Unknown,ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
            }
            catch { Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
        }

    }
}
