/*
 * Carries one page of user statuses for an institution, together with an overall count and a
 * subscription id, and converts it to and from JSON, XML and the base class's transport byte
 * stream. The constructor sets sentinel defaults, and Init then fills every field for sending.
 * GetJSON and InitFromJSON are a matched pair: text fields are percent-escaped on the way out and
 * unescaped on the way in. GetXml and InitfromXmlInternal are the XML pair; they use AddUsers and
 * GetUsers for the per-user elements, and those carry a different set of user fields than the JSON
 * form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetUsersByPageResp : BaseMessage<GetUsersByPageResp>
    {
        public decimal institutionPk;
        public int SubscriptionID;
        public List<UserStatus> userCol;
        public int fullcount;

        /// <summary>
        /// Starts with -1 in institutionPk and SubscriptionID and an empty, non-null user list, so
        /// GetJSON and AddUsers work before Init is called.
        /// </summary>
        public GetUsersByPageResp()
        {
            CommandId = CapSureRemoteCmd.GetUsersByPageRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            institutionPk = -1;
            userCol = new List<UserStatus>();
            fullcount = 0;
            SubscriptionID = -1;
        }

        /// <summary>
        /// Assigns the caller's list reference to userCol without copying it, so later changes to
        /// that list show up in this message.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId,decimal instPk,List<UserStatus> users,int fullc, int subID)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            institutionPk = instPk;
            userCol = users;
            fullcount = fullc;
            SubscriptionID = subID;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int riskid = (int)StatusResultId;

            // Numbers are concatenated unquoted, so each must print as a valid JSON number.
            string json = "{\"Result\":" + riskid + ",\"InstPk\":" + institutionPk + ",\"FullCount\":"+fullcount+",\"SubscriptionID\":"+SubscriptionID+",";
            json += "\"Users\":[";
            // A null or empty list still produces "Users":[], because the closing bracket is
            // appended after this block.
            if (userCol != null && userCol.Count > 0)
            {
                for (int i = 0; i < userCol.Count; i++)
                {
                    UserStatus item = userCol[i];
                    int userStatus = (int)item.status;

                    // Text fields are passed through Uri.EscapeDataString so quotes or backslashes
                    // cannot break the JSON string; for example "a b" becomes "a%20b".
                    // InitFromJSON reverses this. Here UserName is not coalesced, unlike address
                    // and avatarFileLink on the next line.
                    string temp = "{\"UserName\":\"" + Uri.EscapeDataString(item.UserName) + "\",\"UserPk\":" + item.UserPk + ",\"pacsUserProfilePk\":" + item.pacsUserProfilePk + ",\"status\":" + userStatus;
                    temp += ",\"address\":\"" + Uri.EscapeDataString(item.address??"") + "\",\"avatarVersion\":" + item.avatarVersion + ",\"avatarFileLink\":\"" + Uri.EscapeDataString(item.avatarFileLink??"") + "\",\"Devices\":[";
                    if (item.Devices != null && item.Devices.Count > 0)
                    {
                        for (int j = 0; j < item.Devices.Count; j++)
                        {
                            DeviceItem dItem = item.Devices[j];
                            // DeviceState is written unquoted after lowercasing, so its text must
                            // already be a JSON literal such as true.
                            string dText = "{\"DeviceName\":\"" + dItem.DeviceName + "\",\"DeviceState\":" + dItem.DeviceState.ToString().ToLower()+"}";
                            temp += dText;
                            // A comma is added after every device except the last; with two
                            // devices, only index 0 gets one.
                            if (j != item.Devices.Count - 1)
                            {
                                temp += ",";
                            }
                        }
                    }


                    temp += "]}";
                    json += temp;
                    // Users are separated the same way: for three users, commas follow indexes 0
                    // and 1 only.
                    if (i != userCol.Count - 1)
                    {
                        json += ",";
                    }
                }
            }

            json += "]}";
            return json;
        }

        /// <summary>
        /// The base part is initialised first. If any cast or conversion throws, the method returns
        /// false, and fields assigned before the failure keep their new values.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ret = false;
            try
            {
                StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                institutionPk = (decimal)json_o.InstPk;
                fullcount = (int)json_o.FullCount;
                SubscriptionID = (int)json_o.SubscriptionID;
                // The list is replaced rather than appended to, so a reused message does not keep
                // users from an earlier parse.
                userCol = new List<UserStatus>();
                if ((json_o.Users!=null))
                {
                    foreach (var eachUser in json_o.Users)
                    {

                        UserStatus item = (UserStatus)eachUser.ToObject<UserStatus>();
                        item.UserName = Uri.UnescapeDataString(item.UserName);
                        // A missing address or avatar link becomes an empty string instead of
                        // null.
                        item.address = Uri.UnescapeDataString(item.address??"");
                        item.avatarFileLink = Uri.UnescapeDataString(item.avatarFileLink??"");
                        userCol.Add(item);
                    }
                }

                ret = true;
            }
            catch (Exception)
            {

            }

            return ret;
        }

        /// <summary>
        /// Each user becomes an X_USER child of the command node with six sub-elements. Status,
        /// avatar and device data are not written to XML, and the address is stored under the
        /// X_IPADDRESS tag.
        /// </summary>
        void AddUsers(ref XmlDocument doc, ref XmlNode commandNode)
        {
            if (userCol != null && userCol.Count > 0)
            {
                foreach (UserStatus item in userCol)
                {
                    XmlNode itemRoot = doc.CreateElement(X_USER);
                    commandNode.AppendChild(itemRoot);
                    XmlNode nodeUserName = doc.CreateElement(X_USERNAME);
                    nodeUserName.AppendChild(doc.CreateTextNode(item.UserName));
                    itemRoot.AppendChild(nodeUserName);

                    XmlNode nodeFullName = doc.CreateElement(X_FULLNAME);
                    nodeFullName.AppendChild(doc.CreateTextNode(item.FullName));
                    itemRoot.AppendChild(nodeFullName);

                    XmlNode nodeEmail = doc.CreateElement(X_EMAIL);
                    nodeEmail.AppendChild(doc.CreateTextNode(item.email));
                    itemRoot.AppendChild(nodeEmail);

                    XmlNode nodeUserPk = doc.CreateElement(X_USERPK);
                    nodeUserPk.AppendChild(doc.CreateTextNode(item.UserPk.ToString()));
                    itemRoot.AppendChild(nodeUserPk);

                    XmlNode nodepacsUserProfilePk = doc.CreateElement(X_PACSUSERPROFILEPK);
                    nodepacsUserProfilePk.AppendChild(doc.CreateTextNode(item.pacsUserProfilePk.ToString()));
                    itemRoot.AppendChild(nodepacsUserProfilePk);

                    XmlNode nodeAddress = doc.CreateElement(X_IPADDRESS);
                    nodeAddress.AppendChild(doc.CreateTextNode(item.address));
                    itemRoot.AppendChild(nodeAddress);
                }
            }
        }

        /// <summary>
        /// Rebuilds userCol from every X_USER child of the given element.
        /// </summary>
        void GetUsers(ref XElement abstracts)
        {
            userCol = null;
            userCol = new List<UserStatus>();
            IEnumerable<XElement> children = from el in abstracts.Elements(X_USER)
                                             select el;

            foreach (XElement item in children)
            {
                // A user whose values fail to read is skipped on its own, and the remaining users
                // are still added.
                try
                {
                    UserStatus user = new UserStatus();
                    user.UserName = GetXmlValueString(item, X_USERNAME);
                    user.FullName = GetXmlValueString(item, X_FULLNAME);
                    user.email = GetXmlValueString(item, X_EMAIL);
                    user.UserPk = GetXmlValueDecimal(item, X_USERPK);
                    user.pacsUserProfilePk = GetXmlValueDecimal(item, X_PACSUSERPROFILEPK);
                    user.address = GetXmlValueString(item, X_IPADDRESS);
                    userCol.Add(user);
                }
                catch
                {

                }
            }
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument doc = null;
            XmlNode commonNode = null;
            try
            {
                // The order must match InitfromXmlInternal: fullcount travels in X_TAG1 and
                // SubscriptionID in X_TAG2.
                CreateInitialXml(ref doc, ref commonNode);
                AddXmlElementLevel2(ref doc, ref commonNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commonNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commonNode, X_PK, institutionPk);
                AddXmlElementLevel2(ref doc, ref commonNode, X_TAG1, fullcount);
                AddXmlElementLevel2(ref doc, ref commonNode, X_TAG2, SubscriptionID);



                AddUsers(ref doc, ref commonNode);

                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only this command id is parsed. Any other id, or any exception, resets the
                // message through the three-argument Init with a Fail status.
                if (CommandId == CapSureRemoteCmd.GetUsersByPageRespCmd)
                {
                    // The status is read as an int and cast to the enum, so an unknown number is
                    // kept as is and not rejected.
                    int statusid = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusid;
                    institutionPk = GetXmlValueDecimal(abstracts, X_PK);
                    fullcount = GetXmlValueInt(abstracts, X_TAG1);
                    SubscriptionID = GetXmlValueInt(abstracts, X_TAG2);
                    GetUsers(ref abstracts);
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
