/*
 * Carries a request for vitals data for a list of users, together with a type selector, and
 * converts it to and from JSON, XML and a transport byte stream. UserList and type are plain
 * strings copied as they are into each form, and the list is not split or checked here. XML
 * parsing checks the command id first and reads the two fields only on a match. Otherwise it marks
 * the message as failed.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZalsaNex
{
    [Serializable]
    public class VitalsRxGetDataForUserReq : BaseMessage<VitalsRxGetDataForUserReq>
    {
        /// <summary>
        /// Both strings start empty in the constructor rather than null.
        /// </summary>
        public string UserList;
        public string type;

        public VitalsRxGetDataForUserReq()
        {
            CommandId = DraneRenRemoteCmd.VitalsRxGetDataForUserReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            UserList = "";
            type = "";
        }

        /// <summary>
        /// Unlike the three-argument Init used on parse failure, this overload leaves
        /// StatusResultId as it was.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string _userlist, string _type)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            UserList = _userlist;
            type = _type;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The values are escaped before concatenation, so a quote or backslash in UserList or
        /// type still yields valid JSON.
        /// </summary>
        public string GetJSON()
        {
            return "{\"UserList\":\"" + HttpUtility.JavaScriptStringEncode(UserList) + "\",\"type\":\"" + HttpUtility.JavaScriptStringEncode(type) + "\"}";
        }

        /// <summary>
        /// Both members are read through the dynamic object, and any exception while reading them
        /// yields false. UserList may already hold the new value if reading type is what failed.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            Boolean ret_val = false;

            try
            {
                UserList = json_o.UserList;
                type = json_o.type;
                ret_val = true;
            }
            catch (Exception ex)
            {
            }

            return ret_val;

        }

        /// <summary>
        /// Writes the command id, list and type as second-level elements, and returns null rather
        /// than partial bytes if any step throws.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] ret_val = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode rootnode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootnode);
                AddXmlElementLevel2(ref doc, ref rootnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootnode, X_LIST, UserList);
                AddXmlElementLevel2(ref doc, ref rootnode, X_TYPE, type);
                ret_val = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret_val = null;
            }

            return ret_val;

        }

        /// <summary>
        /// Fields are read only when cmd matches this request type. If reading type throws after
        /// UserList was set, that value stays in place while the status becomes Fail.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.VitalsRxGetDataForUserReqCmd)
                {
                    UserList = GetXmlValueString(abstracts, X_LIST);
                    type = GetXmlValueString(abstracts, X_TYPE);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }

            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }


        }
    }


}
