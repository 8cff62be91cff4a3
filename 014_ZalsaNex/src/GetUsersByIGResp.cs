/*
 * GetUsersByIGResp is a reply message that holds a result status, a group key and a list of user
 * statuses. It can be converted to a byte stream through the base GetByteStream, to a hand-built
 * JSON string, and to XML, and it can be rebuilt from JSON or from XML. Both readers replace
 * userCol with a fresh list rather than merging into the old one. In JSON, the user text fields
 * are percent-escaped with Uri.EscapeDataString on write and unescaped on read, while XML carries
 * them raw. Device lists and the user status value are written only to JSON; the XML writer and
 * reader carry neither.
 */
using System;
using System.Xml.Linq;
using System.Xml;
using System.Linq;
using System.Collections.Generic;

namespace ZalsaNex
{
    [Serializable]
    public class GetUsersByIGResp : BaseMessage<GetUsersByIGResp>
    {
        /// <summary>
        /// Starts at 0 in the constructor and is written as a plain number in JSON and as the X_PK
        /// text in XML.
        /// </summary>
        public decimal GroupPk;
        /// <summary>
        /// Holds the caller's list by reference after Init. Every writer treats null the same as an
        /// empty list.
        /// </summary>
        public List<UserStatus> userCol;

        public GetUsersByIGResp()
        {
            CommandId = CapSureRemoteCmd.GetUsersByIGRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            GroupPk = default(decimal);
            userCol = new List<UserStatus>();
        }

        /// <summary>
        /// Stores the users list itself, not a copy, so later changes the caller makes to that list
        /// show up in the next GetJSON or GetXml call.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, decimal groupPk, List<UserStatus> users)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            GroupPk = groupPk;
            userCol = users;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Casting the status to int makes the JSON carry a number instead of the enum name.
            int result = (int)StatusResultId;
            // The object and the Users array are left open here and closed together by the final
            // "]}".
            string resultStr = "{\"Result\":" + result + ",\"GroupPk\":" +
                GroupPk + "," +
                "\"Users\":[";

            // When the list is null or empty, the output is {"Result":r,"GroupPk":p,"Users":[]}.
            if ((userCol != null) && userCol.Count > 0)
            {
                for (int i = 0; i < userCol.Count; i++)
                {
                    UserStatus aUser = userCol[i];
                    int status = (int)aUser.status;

                    // UserName has no ?? "" fallback, unlike address and avatarFileLink. A null
                    // name therefore makes EscapeDataString throw ArgumentNullException, and
                    // nothing in GetJSON catches it.
                    string userStr = "{\"UserName\":\"" +
                        Uri.EscapeDataString(aUser.UserName) +
                        "\",\"UserPk\":" + aUser.UserPk + ",\"pacsUserProfilePk\":" + aUser.pacsUserProfilePk + ",\"status\":" + status + "," +
                        "\"address\":\"" + Uri.EscapeDataString(aUser.address ?? "") + "\",\"avatarVersion\":" + aUser.avatarVersion + "," +
                        "\"avatarFileLink\":\"" + Uri.EscapeDataString(aUser.avatarFileLink ?? "") + "\"," +
                        "\"Devices\":[";

                    if ((aUser.Devices != null) && aUser.Devices.Count > 0)
                    {
                        for (int j = 0; j < aUser.Devices.Count; j++)
                        {
                            DeviceItem device = aUser.Devices[j];
                            // DeviceName is inserted without escaping. ToString().ToLower() turns
                            // a state printed as True into the JSON literal true.
                            string devStr = "{\"DeviceName\":\"" + device.DeviceName +
                                "\",\"DeviceState\":" + device.DeviceState.ToString().ToLower() + "}";

                            userStr = userStr + devStr;

                            // A comma goes only between items, so two devices give {…},{…} with no
                            // comma after the last one.
                            if (j != aUser.Devices.Count - 1)
                            {
                                userStr = userStr + ",";
                            }
                        }
                    }

                    userStr = userStr + "]}";
                    resultStr = resultStr + userStr;

                    // Users are separated the same way, with no comma after the last user.
                    if (i != userCol.Count - 1)
                    {
                        resultStr = resultStr + ",";
                    }
                }
            }

            resultStr = resultStr + "]}";

            return resultStr;
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base reader runs first and its return value is ignored. The fields read below
            // then overwrite what it set.
            base.InitFromJSON(json_o);

            bool result = false;

            try
            {
              
                    // Any failed member access or cast below is caught and reported as false.
                    // Fields assigned before the failure, such as StatusResultId, keep their new
                    // values.
                    dynamic json = json_o;

                    StatusResultId = (CapSureRemoteCmdResult)json.Result;
                    GroupPk = (decimal)json.GroupPk;

                    // The list is reset before Users is checked, so input with no Users produces
                    // an empty list.
                    userCol = new List<UserStatus>();
                    if (json.Users != null)
                    {
                        foreach (dynamic aUser in json.Users)
                        {
                            // Each entry is mapped with ToObject, and the three text fields are
                            // then unescaped to reverse GetJSON. A null address or link becomes an
                            // empty string, but a null UserName throws and makes the whole call
                            // return false.
                            UserStatus user = (UserStatus)aUser.ToObject<UserStatus>();
                            user.UserName = Uri.UnescapeDataString(user.UserName);
                            user.address = Uri.UnescapeDataString(user.address ?? "");
                            user.avatarFileLink = Uri.UnescapeDataString(user.avatarFileLink ?? "");

                            userCol.Add(user);
                        }
                    }


                    result = true;
               
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Appends one X_USER element per user under commandNode, with children in a fixed order:
        /// name, user key, profile key, address, avatar version and file link.
        /// </summary>
        private void AddUserGroup(ref XmlDocument doc, ref XmlNode commandNode)
        {
            if (userCol != null && userCol.Count > 0)
            {
                foreach (UserStatus member in userCol)
                {
                    XmlNode subUser = doc.CreateElement(X_USER);
                    commandNode.AppendChild(subUser);

                    XmlNode subUserName = doc.CreateElement(X_USERNAME);
                    subUserName.AppendChild(doc.CreateTextNode(member.UserName));
                    subUser.AppendChild(subUserName);

                    XmlNode subUserPk = doc.CreateElement(X_USERPK);
                    subUserPk.AppendChild(doc.CreateTextNode(member.UserPk.ToString()));
                    subUser.AppendChild(subUserPk);

                    XmlNode subPacsUserProfilePk = doc.CreateElement(X_PACSUSERPROFILEPK);
                    subPacsUserProfilePk.AppendChild(doc.CreateTextNode(member.pacsUserProfilePk.ToString()));
                    subUser.AppendChild(subPacsUserProfilePk);

                    // The address is written under the X_IPADDRESS tag, which is the same tag
                    // InitUserNameFromXml reads it back from.
                    XmlNode subStatus = doc.CreateElement(X_IPADDRESS);
                    subStatus.AppendChild(doc.CreateTextNode(member.address));
                    subUser.AppendChild(subStatus);

                    XmlNode subAvatarVersion = doc.CreateElement(X_AVATARVERSION);
                    subAvatarVersion.AppendChild(doc.CreateTextNode((member.avatarVersion).ToString()));
                    subUser.AppendChild(subAvatarVersion);

                    XmlNode subAvatorFileLink = doc.CreateElement(X_AVATARFILELINK);
                    subAvatorFileLink.AppendChild(doc.CreateTextNode(member.avatarFileLink));
                    subUser.AppendChild(subAvatorFileLink);
                }
            }
        }

        /// <summary>
        /// The elements are written in this order: command id, status, group key, then users. Any
        /// exception makes the method return null instead of bytes, so callers must check the
        /// result.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] result = null;
            XmlDocument doc = null;
            XmlNode cmdNode = null;

            try
            {
                //createinital XMlDoc
                CreateInitialXml(ref doc, ref cmdNode);

                //model数据
                AddXmlElementLevel2(ref doc, ref cmdNode, X_COMMAND_ID, this.CommandId2Str());

                //CapSure xml 自身的状态
                AddXmlElementLevel2(ref doc, ref cmdNode, X_STATUS, this.StatusResultId2Str());

                //Add GroupPk
                AddXmlElementLevel2(ref doc, ref cmdNode, X_PK, GroupPk.ToString());

                // Add users
                AddUserGroup(ref doc, ref cmdNode);

                result = XmlDocument2ByteArray(doc);
            }
            catch
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Rebuilds userCol from the child elements named tag. A user whose fields fail to read is
        /// dropped by the empty catch while the rest are still added, and status and Devices stay
        /// at their UserStatus defaults.
        /// </summary>
        private void InitUserNameFromXml(XElement abstracts, string tag)
        {
            userCol = null;
            userCol = new List<UserStatus> { };

            IEnumerable<XElement> users = from el in abstracts.Elements(tag)
                                          select el;

            foreach (XElement element in users)
            {
                try
                {
                    UserStatus user = new UserStatus();

                    string username = GetXmlValueString(element, X_USERNAME);
                    user.UserName = username;
                  

                    user.UserPk = GetXmlValueDecimal(element, X_USERPK);

                    user.pacsUserProfilePk = GetXmlValueDecimal(element, X_PACSUSERPROFILEPK);

                    string address = GetXmlValueString(element, X_IPADDRESS);
                    user.address = address;

                    int avatarVersion = GetXmlValueInt(element, X_AVATARVERSION);
                    user.avatarVersion = avatarVersion;

                    string avatarFileLink = GetXmlValueString(element, X_AVATARFILELINK);
                    user.avatarFileLink = avatarFileLink;

                    userCol.Add(user);
                }
                catch
                {
                }
            }
        }
        

        /// <summary>
        /// Only GetUsersByIGRespCmd is parsed. Any other command id, or an exception while reading,
        /// falls back to the three-argument Init with Unknown endpoints and a Fail result.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
          
            try
             {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetUsersByIGRespCmd)
                {
                    // The status is stored as its integer XML value cast straight to the enum,
                    // with no range check.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)status;
                    GroupPk = GetXmlValueDecimal(abstracts, X_PK);

                    //Init the users of this group

                    InitUserNameFromXml(abstracts, X_USER);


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
