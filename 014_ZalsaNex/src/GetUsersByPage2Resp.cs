/*
 * Holds a response that carries a group key, a separate total count and a list of user statuses,
 * each with its own devices, and converts it to and from JSON and XML. The constructor sets
 * defaults, and Init fills every field at once. GetJSON builds the JSON by string concatenation
 * with URI-escaped text fields, and InitFromJSON reads it back and unescapes them. GetXml writes
 * the header elements and then calls AddUsers for the per-user elements. InitfromXmlInternal
 * reverses this through GetUsers, where devices are flat sibling name and state elements paired by
 * position.
 */
using System;
using System.Xml.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.ServiceModel.Channels;
using Newtonsoft.Json.Serialization;

namespace ZalsaNex
{
    [Serializable()]
    public class GetUsersByPage2Resp : BaseMessage<GetUsersByPage2Resp>
    {
        public decimal GroupPk;
        public List<UserStatus> userCol;
        /// <summary>
        /// Set apart from userCol.Count, so it can differ from the number of users actually carried
        /// in userCol.
        /// </summary>
        public int fullcount;

        //===========================================
        // 생성자
        //===========================================
        public GetUsersByPage2Resp()
        {
            // Until Init or a parser runs, the message reports GroupPk -1, an empty user list and
            // a zero count.
            CommandId = CapSureRemoteCmd.GetUsersByPage2RespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            GroupPk = -1;
            userCol = new List<UserStatus>();
            fullcount = 0;
        }


        /// <summary>
        /// The users reference is stored as given, not copied, so later changes to the caller's
        /// list show up in this message; null is accepted because GetJSON and AddUsers both check
        /// for it.
        /// </summary>
        public void Init(   ApplicationEndpoint sourceEndpoint,
                                ApplicationEndpoint destinationEndpoint,
                                CapSureRemoteCmdResult statusResultId,
								decimal groupPk,
                                List<UserStatus> users,
                                int fullc)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            GroupPk = groupPk;
            userCol = users;
            fullcount = fullc;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }


        //===========================================
        // RemoteMessage -> JSON
        //===========================================
        public string GetJSON()
        {
            // Result is sent as the enum's integer value, and InitFromJSON casts that integer back
            // to CapSureRemoteCmdResult.
            int enumVal = (int)StatusResultId;
            string returnStr = "{"
                + "\"Result\":" + enumVal + ","
                + "\"GroupPk\":" + GroupPk + ","
                + "\"FullCount\":" + fullcount + ",";


            // The Users key is always written, so a null or empty userCol still yields "Users":[].
            returnStr += "\"Users\":[";
            if (userCol != null && userCol.Count > 0)
            {
                for (int tmp_i = 0; tmp_i < userCol.Count; tmp_i++)
                {
                    UserStatus user = userCol[tmp_i];

                    int statusVal = (int)user.status;
                    // Escaping keeps quotes and backslashes in these three strings from breaking
                    // the JSON; for example "a b" becomes "a%20b". UserName has no ?? fallback, so
                    // a null name makes EscapeDataString throw.
                    string user_json = "{"
                        + "\"UserName\":\"" + Uri.EscapeDataString(user.UserName) + "\"" + ","
                        + "\"UserPk\":" + user.UserPk + ","
                        + "\"pacsUserProfilePk\":" + user.pacsUserProfilePk + ","
                        + "\"status\":" + statusVal + ","
                        + "\"address\":\"" + Uri.EscapeDataString(user.address??"") + "\"" + ","
                        + "\"avatarVersion\":" + user.avatarVersion + ","
                        + "\"avatarFileLink\":\"" + Uri.EscapeDataString(user.avatarFileLink ?? "") + "\"" + ","
                        + "\"Devices\":[";

                    if (user.Devices != null && user.Devices.Count > 0)
                    {
                        for (int tmp_k = 0; tmp_k < user.Devices.Count; tmp_k++)
                        {
                            DeviceItem tmp_DeviceItem = user.Devices[tmp_k];
                            // bool.ToString gives "True" or "False", and ToLower turns that into
                            // the JSON literal true or false.
                            string device_json = "{"
                                + "\"DeviceName\":\"" + tmp_DeviceItem.DeviceName + "\"" + ","
                                + "\"DeviceState\":" + tmp_DeviceItem.DeviceState.ToString().ToLower() +
                                "}";

                            user_json += device_json;
                            // A comma follows every device but the last, so two devices give
                            // {..},{..} with no trailing comma.
                            if (tmp_k != (user.Devices.Count - 1))
                            {
                                user_json += ",";
                            }
                        }
                    }

                    // Closes this user's Devices array and then the user object itself.
                    user_json += "]}";

                    returnStr += user_json;
                    if (tmp_i != (userCol.Count - 1))
                    {
                        returnStr += ",";
                    }

                }
            }

            // Closes the Users array and then the root object opened at the start.
            returnStr += "]}";

            return returnStr;
        }

        //===========================================
        // JSON -> Message 
        //===========================================
        public override bool InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);

            bool result = false;

            try
            {
                // Every member access and cast below is resolved at run time, so a missing key or
                // wrong type throws into the catch. Fields assigned before the throw keep their
                // new values, and the method returns false.
                dynamic json = json_o;
                StatusResultId = (CapSureRemoteCmdResult)json.Result;
                GroupPk = (decimal)json.GroupPk;
                fullcount = (int)json.FullCount;

                // The list is replaced before Users is checked, so a message without Users ends up
                // with an empty list rather than the old users.
                userCol = new List<UserStatus>();
                if(json.Users != null)
                {
                    foreach(var _u in json.Users)
                    {
                        // The JSON keys written by GetJSON, including the nested Devices array,
                        // must match the member names of UserStatus for this conversion to fill
                        // them.
                        UserStatus user = (UserStatus)_u.ToObject<UserStatus>();

                        // A missing UserName reaches UnescapeDataString as null and throws, which
                        // makes the whole call return false. The two fields below fall back to "",
                        // so a null address or link comes back as an empty string.
                        user.UserName = Uri.UnescapeDataString(user.UserName);
                        user.address = Uri.UnescapeDataString(user.address??"");
                        user.avatarFileLink = Uri.UnescapeDataString(user.avatarFileLink ?? "");

                        userCol.Add(user);
                    }
                }


                    // Only reached when every user has been read without an exception.
                    result = true;
            }
            catch (Exception)
            {

            }

            return result;
        }


        /// <summary>
        /// Each user becomes one X_USER element under commandNode. Its devices are written as
        /// alternating X_TAG2 name and X_TAG3 state siblings, which GetUsers later pairs by order.
        /// Devices is iterated without a null check, so a user with null Devices throws here and
        /// GetXml returns null.
        /// </summary>
        void AddUsers(ref XmlDocument doc, ref XmlNode commandNode)
        {
            if (userCol != null && userCol.Count > 0)
            {
                foreach (UserStatus user in userCol)
                {
                    XmlNode UsersNode = doc.CreateElement(X_USER);
                    commandNode.AppendChild(UsersNode);

                    XmlNode UserNameNode = doc.CreateElement(X_USERNAME);
                    UserNameNode.AppendChild(doc.CreateTextNode(user.UserName));
                    UsersNode.AppendChild(UserNameNode);

                    XmlNode UserPkNode = doc.CreateElement(X_USERPK);
                    UserPkNode.AppendChild(doc.CreateTextNode(user.UserPk.ToString()));
                    UsersNode.AppendChild(UserPkNode);

                    XmlNode UserStatusNode = doc.CreateElement(X_TAG1);
                    // The online status is written as its integer value, and GetUsers casts it
                    // back to OnlineStatus.
                    UserStatusNode.AppendChild(doc.CreateTextNode("" + ((int)user.status)));
                    UsersNode.AppendChild(UserStatusNode);

                    XmlNode avatarVersionNode = doc.CreateElement(X_AVATARVERSION);
                    avatarVersionNode.AppendChild(doc.CreateTextNode("" + user.avatarVersion));
                    UsersNode.AppendChild(avatarVersionNode);

                    XmlNode avatarFileLinkNode = doc.CreateElement(X_AVATARFILELINK);
                    avatarFileLinkNode.AppendChild(doc.CreateTextNode(user.avatarFileLink));
                    UsersNode.AppendChild(avatarFileLinkNode);

                    XmlNode ipAddressNode = doc.CreateElement(X_IPADDRESS);
                    ipAddressNode.AppendChild(doc.CreateTextNode(user.address));
                    UsersNode.AppendChild(ipAddressNode);

                    XmlNode pacsUserProfilePkNode = doc.CreateElement(X_PACSUSERPROFILEPK);
                    pacsUserProfilePkNode.AppendChild(doc.CreateTextNode("" + user.pacsUserProfilePk));
                    UsersNode.AppendChild(pacsUserProfilePkNode);

                    foreach (DeviceItem tmp_DeviceItem in user.Devices)
                    {
                        XmlNode DeviceNameNode = doc.CreateElement(X_TAG2);
                        DeviceNameNode.AppendChild(doc.CreateTextNode(tmp_DeviceItem.DeviceName));
                        UsersNode.AppendChild(DeviceNameNode);

                        XmlNode DeviceStateNode = doc.CreateElement(X_TAG3);
                        // Writes "True" or "False", which Convert.ToBoolean in GetUsers reads
                        // back.
                        DeviceStateNode.AppendChild(doc.CreateTextNode(tmp_DeviceItem.DeviceState.ToString()));
                        UsersNode.AppendChild(DeviceStateNode);
                    }
                }
            }
        }


        //===========================================
        // Xml -> RemoteMessage Add User Info
        //===========================================
        private void GetUsers(ref XElement abstracts)
        {
            // Each parse starts from a fresh list, so users from an earlier parse are never kept.
            userCol = null;
            userCol = new List<UserStatus>();
            foreach (XElement el in abstracts.Elements(X_USER).Select(el => el))
            {
                UserStatus tmp_User = new UserStatus();

                tmp_User.UserName = GetXmlValueString(el, X_USERNAME);
                tmp_User.UserPk = GetXmlValueDecimal(el, X_USERPK);
                tmp_User.status = (OnlineStatus)GetXmlValueInt(el, X_TAG1);
                tmp_User.avatarVersion = GetXmlValueInt(el, X_AVATARVERSION);
                tmp_User.avatarFileLink = GetXmlValueString(el, X_AVATARFILELINK);
                tmp_User.address = GetXmlValueString(el, X_IPADDRESS);
                tmp_User.pacsUserProfilePk = GetXmlValueDecimal(el, X_PACSUSERPROFILEPK);

                tmp_User.Devices = new List<DeviceItem>();
                // Every device name starts with state false; the states are applied afterwards
                // from the separate X_TAG3 elements.
                foreach (XElement el_DeviceName in el.Elements(X_TAG2).Select(el_DeviceName => el_DeviceName))
                {
                    tmp_User.Devices.Add(new DeviceItem(el_DeviceName.Value, false));
                }

                List<XElement> DeviceState = el.Elements(X_TAG3).Select(DeviceState => DeviceState).ToList();

                // States are applied only when their count equals the name count, with the i-th
                // state going to the i-th device. For example, two names and one state leave both
                // devices false.
                if (DeviceState.Count == tmp_User.Devices.Count)
                {
                    int idx = 0;
                    foreach (var tmp_DeviceState in DeviceState)
                    {
                        // Convert.ToBoolean accepts "True" or "false" in any letter case; other
                        // text throws, and InitfromXmlInternal's catch then marks the message
                        // Fail.
                        tmp_User.Devices[idx].DeviceState = Convert.ToBoolean(tmp_DeviceState.Value);
                        idx += 1;
                    }
                }

                userCol.Add(tmp_User);
            }
        }

        //===========================================
        // RemoteMessage -> Xml
        //===========================================
        public override byte[] GetXml()
        {
            byte[] data = null;
            XmlDocument doc = null;
            XmlNode node = null;

            try
            {
                // Every call below appends to the doc and node this call prepares, so it must run
                // first.
                CreateInitialXml(ref doc, ref node);

                AddXmlElementLevel2(ref doc, ref node, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref node, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref node, X_PK, GroupPk);
                // X_TAG1 holds the total count at this top level but the online status inside each
                // user element; readers tell them apart by the element they search.
                AddXmlElementLevel2(ref doc, ref node, X_TAG1, fullcount);

                AddUsers(ref doc, ref node);
                data = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any failure while building yields null instead of partly built bytes.
                data = null;
            }

            return data;
        }

        //===========================================
        // Xml -> RemoteMessage
        //===========================================
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Fields are parsed only for this response's own command id; any other id falls
                // back to the three-argument Init with Fail.
                if (CommandId == CapSureRemoteCmd.GetUsersByPage2RespCmd)
                {
                    int resultTmp = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)resultTmp;
                    GroupPk = GetXmlValueDecimal(abstracts, X_PK);
                    fullcount = GetXmlValueInt(abstracts, X_TAG1);
                    GetUsers(ref abstracts);
                }
                else
                {
                    Init (  ApplicationEndpoint.Unknown,
                            ApplicationEndpoint.Unknown,
                            CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // An exception during parsing, such as a bad device state, also ends in Fail with
                // unknown endpoints.
                Init(   ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
