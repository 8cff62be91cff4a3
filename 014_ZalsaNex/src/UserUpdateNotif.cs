/*
 * Carries a notice that a user's name, status, devices, profile, address or avatar changed, and
 * converts it among three forms: a byte stream from the base GetByteStream, a hand-built JSON
 * string read back by InitFromJSON, and an XML document read back by InitfromXmlInternal. The
 * constructor sets defaults, and Init fills every field before sending. Each form writes the
 * device list in its own way. JSON uses an array of objects, while XML uses one list element with
 * alternating name and state tags that GetDevices pairs up again by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
   
    [Serializable()]
    public class UserUpdateNotif : BaseMessage<UserUpdateNotif>
    {
        
        public decimal InstPk;                  // Instance Pk
        public decimal GroupPk;                 // Group Pk
        public string old_UserName;             // previous user name
        public string UserName;
        public decimal UserPk;
        public OnlineStatus userStatus;
        /// <summary>
        /// May be null if Init receives a null list; GetJSON and AddDevices both treat null like an
        /// empty list.
        /// </summary>
        public List<DeviceItem> devices;
        public UpdateNotifType NotifType;
        public decimal pacsUserProfilePk;
        public string address;
        public int avatarVersion;
        public string avatarFileLink;

        /// <summary>
        /// Constructor
        /// </summary>
        public UserUpdateNotif()
        {
            /* Set constant corresponding to this derived class. */
            CommandId = DraneRenRemoteCmd.UserUpdateNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // InstPk and avatarVersion default to -1, while the other keys default to 0.
            InstPk = -1;
            GroupPk = 0;
            old_UserName = "";
            UserName = "";
            UserPk = 0;
            userStatus = OnlineStatus.Offline;
            devices = new List<DeviceItem>();
            NotifType = UpdateNotifType.None;
            pacsUserProfilePk = 0;
            address = "";
            avatarVersion = -1;
            avatarFileLink = "";
        }

        /// <summary>
        /// Init the message for Sending / Broadcasting.
        /// </summary>
        /// <param name="sourceEndpoint"></param>
        /// <param name="destinationEndpoint"></param>
        /// <param name="status"></param>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            decimal instpk, decimal groupPk, string old_name, string new_name, OnlineStatus status,
            List<DeviceItem> deviceitems, UpdateNotifType notiftype, decimal profilePk, string ipAddress,
            decimal userPk, int aVersion, string aFileLink)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            InstPk = instpk;
            GroupPk = groupPk;
            old_UserName = old_name;
            UserName = new_name;
            UserPk = userPk;
            userStatus = status;
            // The caller's list is stored by reference, not copied, so later changes the caller
            // makes to it appear in the serialized message.
            devices = deviceitems;
            NotifType = notiftype;
            pacsUserProfilePk = profilePk;
            this.address = ipAddress;
            this.avatarVersion = aVersion;
            this.avatarFileLink = aFileLink;
            // Init always marks the result Success; the parsers set Fail through a different Init
            // overload.
            StatusResultId = DraneRenRemoteCmdResult.Success;
        }

        /// <summary>
        /// Return the Class's Byte Stream to send through  transports.
        /// </summary>
        /// <returns></returns>
        public override byte[] GetTransportByteStream()
        {
            // Passes the whole object to the base class's GetByteStream.
            return GetByteStream(this);
        }

        /// <summary>
        /// json string for sending to cloud.
        /// </summary>
        /// <returns></returns>
        public string GetJSON()
        {
            string json;

            // Enums go out as their integer values, and InitFromJSON casts them back.
            int userstatus = (int)userStatus;
            int notiftype = (int)NotifType;

            // String fields are percent-encoded with Uri.EscapeDataString, so a name like a"b
            // becomes a%22b and cannot break the JSON quoting; null strings are written as empty.
            json = "{\"InstPk\":" + InstPk 
                    + ",\"GroupPk\":" + GroupPk + ",\"OldUserName\":\"" + Uri.EscapeDataString(old_UserName ?? "") + "\",\"UserName\":\"" + Uri.EscapeDataString(UserName ?? "") + "\""
                    + ",\"UserPk\":" + UserPk + ",\"UserStatus\":" + userstatus + ",\"NotifType\":" + notiftype
                    + ",\"pacsUserProfilePk\":" + pacsUserProfilePk + ",\"address\":\"" + Uri.EscapeDataString(address ?? "") + "\""
                    + ",\"avatarVersion\":" + avatarVersion + ",\"avatarFileLink\":\"" + Uri.EscapeDataString(avatarFileLink ?? "") + "\""
                    + ",\"devices\":[";

            // A null or empty list still yields "devices":[] so readers always find the key.
            if (devices != null)
            {
                if (devices.Count > 0)
                {
                    for (int i = 0; i < devices.Count; i++)
                    {

                        DeviceItem item = devices[i];
                        // bool.ToString gives "True" or "False"; lowering it produces the JSON
                        // literals true and false.
                        string devicestate = item.DeviceState.ToString().ToLower(); // to change the case (true / false)
                        // DeviceName is not percent-encoded, unlike the string fields above. Its
                        // backslashes and quotes are escaped in standard JSON form instead.
                        string devitem = "{\"DeviceName\":\"" + (item.DeviceName ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",\"DeviceState\":" + devicestate + "}";
                        json = json + devitem;
                        // Adds a comma between items but not after the last one, so two devices
                        // give {...},{...}.
                        if (i != devices.Count - 1)
                        {
                            json = json + ",";
                        }

                    }
                }
            }
            // Closes the devices array and then the outer object.
            json = json + "]}";
            return json;
        }

        /// <summary>
        /// Parse JSON.
        /// </summary>
        /// <param name="json_o"></param>
        /// <returns></returns>
        public override bool InitFromJSON(dynamic json_o)
        {
            // The base class reads the shared message fields first.
            base.InitFromJSON((object)json_o);
            bool isSuccess = false;
            try
            {
                // A missing or mistyped field makes the dynamic cast throw. The catch below
                // swallows this and the method returns false, but any fields assigned before the
                // failure keep their new values.
                InstPk = (decimal)json_o.InstPk;
                GroupPk = (decimal)json_o.GroupPk;
                // Reverses the percent-encoding that GetJSON applies; a null field becomes an
                // empty string.
                old_UserName = Uri.UnescapeDataString((string)json_o.OldUserName ?? "");
                UserName = Uri.UnescapeDataString((string)json_o.UserName ?? "");
                UserPk = (decimal)json_o.UserPk;
                userStatus = (OnlineStatus)json_o.UserStatus;
                NotifType = (UpdateNotifType)json_o.NotifType;
                pacsUserProfilePk = (decimal)json_o.pacsUserProfilePk;
                address = Uri.UnescapeDataString((string)json_o.address ?? "");
                avatarVersion = (int)json_o.avatarVersion;
                avatarFileLink = Uri.UnescapeDataString((string)json_o.avatarFileLink ?? "");
                // The list is reset first, so a null devices value leaves an empty list rather
                // than the previous contents.
                devices = new List<DeviceItem>();
                if (json_o.devices != null)
                {
                    // Converts the JSON array straight into DeviceItem objects with Json.NET's
                    // ToObject.
                    devices = (List<DeviceItem>)json_o.devices.ToObject<List<DeviceItem>>();
                }
                isSuccess = true;
            }
            catch (Exception)
            {

            }

            return isSuccess;
        }

        /// <summary>
        /// Writes one X_LIST element under the command node even when there are no devices. Each
        /// device adds two sibling elements, name first and then state, so two devices read name,
        /// state, name, state. The state text comes from bool.ToString, so it is "True" or "False".
        /// </summary>
        private void AddDevices(ref XmlDocument doc, ref XmlNode commandNode)
        {

            /* Add data node. Always add data node even if there are no devices. */
            XmlNode dataNode = doc.CreateElement(X_LIST);

            /* Add data items */
            if (devices != null)
            {
                if (devices.Count > 0)
                {
                    foreach (var item in devices)
                    {
                        /* Add device name node. */
                        XmlNode dataItemNode1 = doc.CreateElement(X_TAG1); /* Device name node item name */
                        dataItemNode1.AppendChild(doc.CreateTextNode(item.DeviceName)); /* Device name node item value */
                        dataNode.AppendChild(dataItemNode1); /* Append to data node. */

                        /* Add device state node. */
                        XmlNode dataItemNode2 = doc.CreateElement(X_TAG2); /* Device state node item name */
                        dataItemNode2.AppendChild(doc.CreateTextNode(item.DeviceState.ToString())); /* Device state node item value */
                        dataNode.AppendChild(dataItemNode2); /* Append to data node. */
                    }
                }
            }

            commandNode.AppendChild(dataNode); /* Append to command node. */

        }

        /// <summary>
        /// Rebuilds devices from the X_LIST element. It takes all name tags in document order, then
        /// all state tags, and pairs them by index. Each device starts with state false. If the
        /// counts differ, every state is ignored; for example, two names with one state give two
        /// devices that are both false. A null list node gives an empty list.
        /// </summary>
        private void GetDevices(ref XElement listNode)
        {
            devices = null;
            devices = new List<DeviceItem>();
            if (listNode != null)
            {
                var devicename = from el in listNode.Elements(X_TAG1) select el as XElement;

                foreach (var item in devicename)
                {
                    devices.Add(new DeviceItem(item.Value, false));
                }

                var deviceState = from el in listNode.Elements(X_TAG2) select el as XElement;

                // The state query is enumerated once here to count it and again in the loop below.
                if (deviceState.ToList().Count == devices.Count)
                {
                    int i = 0;
                    foreach (var item in deviceState)
                    {
                        // Convert.ToBoolean accepts "True" or "False" in any case. Other text
                        // throws, which ends up in InitfromXmlInternal's catch, and devices before
                        // index i keep their updated states.
                        devices[i].DeviceState = Convert.ToBoolean(item.Value);
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Return the Class's XMl Byte[] to send through transport.
        /// </summary>
        /// <returns></returns>
        public override byte[] GetXml()
        {
            /* Create return type variable. */
            byte[] result = null;

            /* Create nodes and instances. */
            XmlDocument xmlDoc = null;
            XmlNode commandNode = null;
            // Elements are written in a fixed order: command id, status, the scalar fields, then
            // the device list. Any exception makes the method return null instead of throwing.
            try
            {
                /* Init XML message */
                CreateInitialXml(ref xmlDoc, ref commandNode);
                /* Add commandId & status & inst pk & user data */
                AddXmlElementLevel2(ref xmlDoc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref commandNode, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref xmlDoc, ref commandNode, X_INSTPK, InstPk.ToString());
                AddXmlElementLevel2(ref xmlDoc, ref commandNode, X_PK, GroupPk.ToString());
                // At this level X_TAG1 and X_TAG2 hold the old and new user names. Inside X_LIST,
                // AddDevices reuses the same tag names for device name and state.
                AddXmlElementLevel2(ref xmlDoc, ref commandNode, X_TAG1, old_UserName);
                AddXmlElementLevel2(ref xmlDoc, ref commandNode, X_TAG2, UserName);
                AddXmlElementLevel2(ref xmlDoc, ref commandNode, X_TAG3, ((int)userStatus).ToString());
                AddXmlElementLevel2(ref xmlDoc, ref commandNode, X_TAG4, ((int)NotifType).ToString());
                // These overloads take the decimal or int values directly instead of strings.
                AddXmlElementLevel2(ref xmlDoc, ref commandNode, X_PACSUSERPROFILEPK, pacsUserProfilePk);
                AddXmlElementLevel2(ref xmlDoc, ref commandNode, X_IPADDRESS, address);
                AddXmlElementLevel2(ref xmlDoc, ref commandNode, X_USERPK, UserPk);
                AddXmlElementLevel2(ref xmlDoc, ref commandNode, X_AVATARVERSION, avatarVersion);
                AddXmlElementLevel2(ref xmlDoc, ref commandNode, X_AVATARFILELINK, avatarFileLink);
                
                // Must run after CreateInitialXml, because it appends to the command node created
                // there.
                AddDevices(ref xmlDoc, ref commandNode);


                /* Convert xml document to Byte Array */
                result = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // A null result is the only failure signal returned to callers.
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Parse XML to command message.
        /// </summary>
        /// <param name="abstracts"></param>
        /// <param name="cmd"></param>
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                // The command id is stored before it is checked, so even the failure path keeps
                // the received id until Init runs.
                CommandId = cmd;

                if (CommandId == DraneRenRemoteCmd.UserUpdateNotifCmd)
                {
                    // Unlike Init, which forces Success, the status here is taken from the
                    // incoming XML.
                    int intValue = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)intValue;

                    InstPk = GetXmlValueDecimal(abstracts, X_INSTPK);

                    GroupPk = GetXmlValueDecimal(abstracts, X_PK);
                    old_UserName = GetXmlValueString(abstracts, X_TAG1);
                    UserName = GetXmlValueString(abstracts, X_TAG2);
                    userStatus = (OnlineStatus)GetXmlValueInt(abstracts, X_TAG3);
                    NotifType = (UpdateNotifType)GetXmlValueInt(abstracts, X_TAG4);
                    pacsUserProfilePk = GetXmlValueDecimal(abstracts, X_PACSUSERPROFILEPK);
                    address = GetXmlValueString(abstracts, X_IPADDRESS);
                    UserPk = GetXmlValueDecimal(abstracts, X_USERPK);
                    avatarVersion = GetXmlValueInt(abstracts, X_AVATARVERSION);
                    avatarFileLink = GetXmlValueString(abstracts, X_AVATARFILELINK);


                    // Element returns null if X_LIST is absent, and GetDevices then leaves an
                    // empty list.
                    var listNode = abstracts.Element(X_LIST);

                    GetDevices(ref listNode);
                }
                else
                {
                    // Any other command id is treated as a failed message and reset through Init
                    // with Fail.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any parse exception, including a bad device state from GetDevices, falls back to
                // the same Init call with Fail.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }



    }
}
