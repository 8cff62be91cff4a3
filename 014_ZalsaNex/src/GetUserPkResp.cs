/*
 * Carries the answer to a user lookup: the user and institution names sent back, a result status,
 * and the user's pk as a decimal. Like the request, it converts to and from a binary transport
 * stream, a JSON string and an XML document, and it is rebuilt through InitFromJSON or
 * InitfromXmlInternal. The responder fills it with the six-argument Init, which supplies the
 * status that the request leaves as NoStatus.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class GetUserPkResp : BaseMessage<GetUserPkResp>
    {
        /// <summary>
        /// Given a user name and institution name, get the pk of that user
        /// </summary>
        public string userName; public string institutionName;
        /// <summary>
        /// The user's pk. The constructor sets it to 0, and it keeps that value until Init or one
        /// of the parsers assigns it.
        /// </summary>
        public decimal userPk;
        public GetUserPkResp()
        {
            CommandId = CapSureRemoteCmd.GetUserPkRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            userPk = (decimal)0.0;
            userName = ""; institutionName = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            CapSureRemoteCmdResult statusResultId, string institutionN, string userN, decimal userpk)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            institutionName = institutionN; userName = userN; userPk = userpk;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The status enum is written as its integer value and userPk as an unquoted number,
            // while both names are percent-encoded strings. For example, userPk 42 and user "Ann
            // Lee" produce ..."userName":"Ann%20Lee",...,"userPk":42}.
            int rVal32 = (int)StatusResultId;
            return
            "{\"Result\":" + rVal32 +
            ",\"userName\":\"" + Uri.EscapeDataString(userName) +
            "\",\"institutionName\":\"" + Uri.EscapeDataString(institutionName) +
            "\",\"userPk\":" + userPk.ToString() + "}";
        }
        /// <summary>
        /// The assignments run in order inside the try. A missing or unconvertible userPk therefore
        /// returns false after Result and both names have already been overwritten.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ret_val = false;
            try
            {
                StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                userName = Uri.UnescapeDataString((string)json_o.userName);
                institutionName = Uri.UnescapeDataString((string)json_o.institutionName);
                userPk = (decimal)json_o.userPk;
                ret_val = true;
            }
            catch (Exception) { return ret_val; }
            return ret_val;
        }

        /// <summary>
        /// Uses the same element layout as the request, plus the pk element. Any exception returns
        /// null.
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
                // The pk is written under the X_USERGUID element name. InitfromXmlInternal reads
                // the same element back with GetXmlValueDecimal, so both sides must keep using
                // that name.
                AddXmlElementLevel2(ref xml_doc, ref xml_sn, X_USERGUID, userPk.ToString());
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
                // Fields are filled only for a GetUserPkRespCmd id. Another id, or a failed read,
                // goes to the inherited three-argument Init with status Fail.
                if (CommandId == CapSureRemoteCmd.GetUserPkRespCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    institutionName = GetXmlValueString(abstracts, X_INSTITUTION);
                    userName = GetXmlValueString(abstracts, X_USERNAME);
                    userPk = GetXmlValueDecimal(abstracts, X_USERGUID);
                }
                else
                { Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
            }
            catch { Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
        }

    }
}
