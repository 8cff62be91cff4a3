/*
 * Carries one user's account, profile, contact and address details, along with device keys, device
 * icons, group memberships and locks, as a command message, and converts it between JSON and XML.
 * GetJSON builds JSON text by hand and percent-encodes most string values; InitFromJSON reads that
 * same shape back from a dynamic JSON object and decodes the same fields. GetXml writes the scalar
 * fields through base-class helpers and then four list elements in a fixed order.
 * InitfromXmlInternal reads those lists back by position, so the write order and the read order
 * must stay matched. The public fields are the only state the converters share, and the readers
 * build new lists rather than appending to the old ones.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
namespace ZalsaNex
{
    [Serializable]
    public class GetUserAttrResp : BaseMessage<GetUserAttrResp>
    {
        /// <summary>
        /// Device icon entries. In JSON they appear under "DeviceIcons"; in XML they go in the
        /// third list element.
        /// </summary>
        public List<DeviceIcon_Struct> deviceIconCol;
        public decimal InstPk;
        public string InstName;
        public decimal UserPk;
        public string Username;
        public string Password;
        public decimal pacsUserProfilePk;
        public string FullName;
        public string PhysicianID;
        public string Specialties;
        public bool ViewAllPatients;
        public bool SendNotifications;
        /// <summary>
        /// Starts at -1 in the constructor and is written as a plain integer in both JSON and XML.
        /// </summary>
        public int NotificationPreference;
        public string Email;
        public string Phone;
        public string Street1;
        public string Street2;
        public string Country;
        public string City;
        public string Stateprov;
        public string Zip;
        public string SipAddress;
        public string ADGuid;
        public string LastActivity;
        /// <summary>
        /// Decimal keys. JSON writes them as a bare number array under "Devices"; XML writes them
        /// as X_PK children of the first list element.
        /// </summary>
        public List<decimal> Devices;
        /// <summary>
        /// In XML only groupPk and groupName are written, and the XML reader sets command to None.
        /// JSON also carries userPk, userName and command.
        /// </summary>
        public List<UserGroup_Object> UserGroups;
        /// <summary>
        /// Lock entries. JSON writes them under "Locks"; XML writes them as the fourth list
        /// element.
        /// </summary>
        public List<UserLock_Object> UserLocks;
        
        /// <summary>
        /// Sets the command id and Unknown endpoints, then gives every field a starting value.
        /// InstPk and UserPk start at -1, pacsUserProfilePk at 0, strings at empty, and lists at
        /// empty so the serializers can iterate them. Phone and SipAddress are not assigned here
        /// and stay null, which GetJSON turns into "".
        /// </summary>
        public GetUserAttrResp()
            : base()
        {
            base.CommandId = DraneRenRemoteCmd.GetUserAttrRespCmd;
            base.SourceEndpoint = ApplicationEndpoint.Unknown;
            base.DestinationEndpoint = ApplicationEndpoint.Unknown;
            deviceIconCol = new List<DeviceIcon_Struct>();
            InstPk = -1;
            InstName = "";
            UserPk = -1;
            Username = "";
            Password = "";
            pacsUserProfilePk = 0;
            FullName = "";
            PhysicianID = "";
            Specialties = "";
            ViewAllPatients = false;
            SendNotifications = false;
            NotificationPreference = -1;
            Email = "";
            Street1 = "";
            Street2 = "";
            Country = "";
            City = "";
            Stateprov = "";
            Zip = "";
            ADGuid = "";
            LastActivity = "";
            Devices = new List<decimal>();
            UserGroups = new List<UserGroup_Object>();
            UserLocks = new List<UserLock_Object>();
        }

        /// <summary>
        /// Overwrites the endpoints, the status and every payload field from the arguments, but
        /// leaves CommandId as the constructor set it. List arguments are stored as given, so later
        /// changes the caller makes to those lists show up in this message. lastActivity is
        /// optional and defaults to "".
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult statusResultId, List<DeviceIcon_Struct> deviceicons, decimal instpk, string instname, decimal userpk, string username, string password,
                                  decimal pupPk, string fullname, bool viewAllPat,
                                  bool sendNotif, int notifPref,
                                  string physId, string spec,
                                  string email,
                                  string phone,
                                  string street1,
                                  string street2,
                                  string country,
                                  string city,
                                  string stateprov,
                                  string zip,
                                  string sip,
                                  string adguid,
                                  List<decimal> devices,
                                  List<UserGroup_Object> usergroups,
                                  List<UserLock_Object> userlocks, string lastActivity= "")
        {
            base.SourceEndpoint = sourceEndpoint;
            base.DestinationEndpoint = destinationEndpoint;
            base.StatusResultId = statusResultId;
            deviceIconCol = deviceicons;
            InstPk = instpk;
            InstName = instname;
            UserPk = userpk;
            Username = username;
            Password = password;
            pacsUserProfilePk = pupPk;
            FullName = fullname;
            Email = email;
            Phone = phone;
            Street1 = street1;
            Street2 = street2;
            Country = country;
            City = city;
            Stateprov = stateprov;
            Zip = zip;
            Devices = devices;
            UserGroups = usergroups;
            UserLocks = userlocks;
            SipAddress = sip;
            ViewAllPatients = viewAllPat;
            SendNotifications = sendNotif;
            NotificationPreference = notifPref;
            PhysicianID = physId;
            Specialties = spec;
            ADGuid = adguid;
            LastActivity = lastActivity;
        }
        /// <summary>
        /// Hands this instance to the base class, which produces the transport bytes.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }
        /// <summary>
        /// Builds the JSON by string concatenation in a fixed key order: the status as "Result",
        /// the scalar fields, then the Devices, DeviceIcons, Groups and Locks arrays. Strings go
        /// through Uri.EscapeDataString, so quotes and backslashes become percent codes and cannot
        /// break the text. InstName, Username and Password have no null guard, and EscapeDataString
        /// throws on null, so these three must be non-null here; the other strings turn null into
        /// "". No exception is caught in this method.
        /// </summary>
        public string GetJSON()
        {
            // The status enum is written as its integer value.
            int Result = (int)StatusResultId;
            // Decimals and ints are appended unquoted with their default ToString. Bools go
            // through ToString().ToLower() because bool.ToString gives "True" or "False", while
            // JSON needs true or false. Example: Username "a b" becomes "Username":"a%20b", and
            // ViewAllPatients true becomes "ViewAllPatients":true.
            string keyValues = "{"
                            + "\"Result\":" + Result + ","
                            + "\"InstPk\":" + InstPk + ","
                            + "\"InstName\":" + "\"" + Uri.EscapeDataString(InstName) + "\"" + ","
                            + "\"UserPk\":" + UserPk + ","
                            + "\"Username\":" + "\"" + Uri.EscapeDataString(Username) + "\"" + ","
                            + "\"Password\":" + "\"" + Uri.EscapeDataString(Password) + "\"" + ","
                            + "\"pacsUserProfilePk\":" + pacsUserProfilePk + ","
                            + "\"FullName\":" + "\"" + Uri.EscapeDataString((FullName == null ? "" : FullName)) + "\"" + ","
                            + "\"ViewAllPatients\":" + ViewAllPatients.ToString().ToLower() + ","
                            + "\"SendNotifications\":" + SendNotifications.ToString().ToLower() + ","
                            + "\"NotificationPreference\":" + NotificationPreference + ","
                            + "\"PhysicianID\":" + "\"" + Uri.EscapeDataString((PhysicianID == null ? "" : PhysicianID)) + "\"" + ","
                            + "\"Specialties\":" + "\"" + Uri.EscapeDataString((Specialties == null ? "" : Specialties)) + "\"" + ","
                            + "\"Email\":" + "\"" + Uri.EscapeDataString((Email == null ? "" : Email)) + "\"" + ","
                            + "\"Phone\":" + "\"" + Uri.EscapeDataString((Phone == null ? "" : Phone)) + "\"" + ","
                            + "\"Street1\":" + "\"" + Uri.EscapeDataString((Street1 == null ? "" : Street1)) + "\"" + ","
                            + "\"Street2\":" + "\"" + Uri.EscapeDataString((Street2 == null ? "" : Street2)) + "\"" + ","
                            + "\"Country\":" + "\"" + Uri.EscapeDataString((Country == null ? "" : Country)) + "\"" + ","
                            + "\"City\":" + "\"" + Uri.EscapeDataString((City == null ? "" : City)) + "\"" + ","
                            + "\"Stateprov\":" + "\"" + Uri.EscapeDataString((Stateprov == null ? "" : Stateprov)) + "\"" + ","
                            + "\"Zip\":" + "\"" + Uri.EscapeDataString((Zip == null ? "" : Zip)) + "\"" + ","
                            + "\"SipAddress\":" + "\"" + Uri.EscapeDataString((SipAddress == null ? "" : SipAddress)) + "\"" + ","
                            + "\"ADGuid\":" + "\"" + Uri.EscapeDataString((ADGuid == null ? "" : ADGuid)) + "\"" + ","
                            + "\"LastActivity\":" + "\"" + Uri.EscapeDataString((LastActivity == null ? "" : LastActivity)) + "\"" + ",";

            // Device keys are written as bare numbers. Example: Devices [3, 7] gives
            // "Devices":[3,7], and a null or empty list gives "Devices":[], before the next key.
            keyValues += "\"Devices\":[";
            if (Devices != null && Devices.Count > 0)
            {
                for (int i = 0; i < Devices.Count; i++)
                {
                    keyValues += Devices[i];
                    // A comma goes only between items, so the last element has no trailing comma;
                    // the three loops below use the same pattern.
                    if (i != (Devices.Count - 1))
                    {
                        keyValues += ",";
                    }

                }
            }
            keyValues += "]," ;
            keyValues += "\"DeviceIcons\":[";
            if (deviceIconCol != null && deviceIconCol.Count > 0)
            {
                for (int i = 0; i < deviceIconCol.Count; i++)
                {
                    DeviceIcon_Struct dUIStruct = (DeviceIcon_Struct)deviceIconCol[i];
                    int command = (int)dUIStruct.command;
                    int type = (int)dUIStruct.type;
                    // Icon bytes are written as base64. A null Icon makes Convert.ToBase64String
                    // throw, which ends GetJSON with that exception.
                    string base64Icon = Convert.ToBase64String(dUIStruct.Icon);
                    // Pk is quoted as a string, while Version and the two enums are bare numbers.
                    // Pk and DeviceName are inserted without percent-encoding, and InitFromJSON
                    // reads them without decoding, so both sides treat them as raw text.
                    string dsUIItem = "{"
                        + "\"command\":" + command + ","
                        + "\"Pk\":" + "\"" + dUIStruct.Pk + "\"" + ","
                        + "\"type\":" + type + ","
                        + "\"Version\":" + dUIStruct.Version + ","
                        + "\"DeviceName\":" + "\"" + dUIStruct.DeviceName + "\"" + ","
                        + "\"Icon\":" + "\"" + base64Icon + "\"" + "}";
                    keyValues += dsUIItem;
                    if (i != (deviceIconCol.Count - 1))
                    {
                        keyValues += ",";
                    }
                }
            }
            keyValues += "],";
            keyValues += "\"Groups\":[";
            if (UserGroups != null && UserGroups.Count > 0)
            {
                for (int i = 0; i < UserGroups.Count; i++)
                {
                    // For each group, userPk and groupPk are bare numbers, both names are
                    // percent-encoded with null turned into "", and command is the enum's integer.
                    UserGroup_Object ugeObject = (UserGroup_Object)UserGroups[i];
                    string keyValueItem = "{"
                        + "\"userPk\":" + ugeObject.userPk + ","
                        + "\"userName\":" + "\"" + Uri.EscapeDataString((ugeObject.userName == null ? "" : ugeObject.userName)) + "\"" + ","
                        + "\"groupPk\":" + ugeObject.groupPk + ","
                        + "\"groupName\":" + "\"" + Uri.EscapeDataString((ugeObject.groupName == null ? "" : ugeObject.groupName)) + "\"" + ","
                        + "\"command\":" + (int)ugeObject.command
                        + "}";
                    keyValues += keyValueItem;
                    if (i != (UserGroups.Count - 1))
                    {
                        keyValues += ",";
                    }
                }
            }
            keyValues += "],";
            keyValues += "\"Locks\":[";
            if (UserLocks != null && UserLocks.Count > 0)
            {
                for (int i = 0; i < UserLocks.Count; i++)
                {
                    UserLock_Object ugeObject = (UserLock_Object)UserLocks[i];
                    string keyValueItem = "{"
                        + "\"LockType\":" + (int)ugeObject.LockType + ","
                        + "\"LockType_FriendlyName\":" + "\"" + ugeObject.LockType_FriendlyName + "\"" + ","
                        ;
                    // Each expiry key is written only when its value is present, and the comma
                    // after it is safe because command always follows. Example: a lock with no
                    // dates gives {"LockType":n,"LockType_FriendlyName":"…","command":c}. Present
                    // dates use DateTime's default, culture-dependent ToString inside quotes.
                    if (ugeObject.ExpirationDate.HasValue == true)
                    {
                        keyValueItem += "\"ExpirationDate\":" + "\"" + ugeObject.ExpirationDate.ToString() + "\"" + ",";
                    }
                    if (ugeObject.ExpirationDateUTC.HasValue == true)
                    {
                        keyValueItem += "\"ExpirationDateUTC\":" + "\"" + ugeObject.ExpirationDateUTC.ToString() + "\"" + ",";
                    }
                    keyValueItem = keyValueItem 
                        + "\"command\":" + (int)ugeObject.command
                        + "}";
                    keyValues += keyValueItem;
                    if (i != (UserLocks.Count - 1))
                    {
                        keyValues += ",";
                    }
                }
            }
            // Closes the Locks array and the top-level object.
            keyValues += "]}";
            return keyValues;

        }
        /// <summary>
        /// Expects json_o to be a dynamic JSON object with the keys GetJSON writes. It runs the
        /// base reader first, then assigns the fields in order inside one try block. A missing key,
        /// failed cast or bad base64 jumps to the empty catch and returns false, leaving fields
        /// assigned before the failure changed and the rest untouched. It returns true only when
        /// every step completes.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool success = false;
            try
            {
                dynamic json = json_o;
                // "Result" holds the status as an integer, which is cast back to the enum.
                StatusResultId = (DraneRenRemoteCmdResult)json.Result;
                InstPk = (decimal)json.InstPk;
                // InstName, Username and Password are decoded without a null guard, so a null
                // value throws and the method returns false. The fields below map null to ""
                // before decoding.
                InstName = Uri.UnescapeDataString((string)json.InstName);
                UserPk = (decimal)json.UserPk;
                Username = Uri.UnescapeDataString((string)json.Username);
                Password = Uri.UnescapeDataString((string)json.Password);
                pacsUserProfilePk = (decimal)json.pacsUserProfilePk;
                FullName = Uri.UnescapeDataString((string)json.FullName == null ? "" : (string)json.FullName);
                ViewAllPatients = (bool)json.ViewAllPatients;
                SendNotifications = (bool)json.SendNotifications;
                NotificationPreference = (int)json.NotificationPreference;
                PhysicianID = Uri.UnescapeDataString((string)json.PhysicianID == null ? "" : (string)json.PhysicianID);
                Specialties = Uri.UnescapeDataString((string)json.Specialties == null ? "" : (string)json.Specialties);
                Email = Uri.UnescapeDataString((string)json.Email == null ? "" : (string)json.Email);
                Phone = Uri.UnescapeDataString((string)json.Phone == null ? "" : (string)json.Phone);
                Street1 = Uri.UnescapeDataString((string)json.Street1 == null ? "" : (string)json.Street1);
                Street2 = Uri.UnescapeDataString((string)json.Street2 == null ? "" : (string)json.Street2);
                Country = Uri.UnescapeDataString((string)json.Country == null ? "" : (string)json.Country);
                City = Uri.UnescapeDataString((string)json.City == null ? "" : (string)json.City);
                Stateprov = Uri.UnescapeDataString((string)json.Stateprov == null ? "" : (string)json.Stateprov);
                Zip = Uri.UnescapeDataString((string)json.Zip == null ? "" : (string)json.Zip);
                SipAddress = Uri.UnescapeDataString((string)json.SipAddress == null ? "" : (string)json.SipAddress);
                ADGuid = Uri.UnescapeDataString((string)json.ADGuid == null ? "" : (string)json.ADGuid);
                LastActivity = Uri.UnescapeDataString((string)json.LastActivity == null ? "" : (string)json.LastActivity);

                // Each list starts new and empty, so a missing or null array key gives an empty
                // list, not the previous contents.
                Devices = new List<decimal>();
                if (json.Devices != null)
                {
                    // The whole numeric array is converted in one step with the token's ToObject.
                    Devices = (List<decimal>)json.Devices.ToObject(typeof(List<decimal>));
                }
                deviceIconCol = new List<DeviceIcon_Struct>();
                if (json.DeviceIcons != null)
                {
                    // Icons are rebuilt field by field to mirror GetJSON: Pk is read as a string
                    // because it was quoted, and Icon is decoded from base64. Invalid base64
                    // throws, which aborts the whole parse with false.
                    foreach (var device in json.DeviceIcons)
                    {
                        DeviceIcon_Struct gtdiItem = new DeviceIcon_Struct();
                        gtdiItem.command = (DeviceIcon_Com)device.command;
                        gtdiItem.Pk = (string)device.Pk;
                        gtdiItem.type = (DeviceIcon_Type)device.type;
                        gtdiItem.Version = (int)device.Version;
                        gtdiItem.DeviceName = (string)device.DeviceName;
                        gtdiItem.Icon = Convert.FromBase64String((string)device.Icon);
                        deviceIconCol.Add(gtdiItem);
                    }
                }
                UserGroups = new List<UserGroup_Object>();
                if (json.Groups != null)
                {
                    foreach (var group in json.Groups)
                    {
                        // GetJSON percent-encoded the group names, so after the object conversion
                        // both names are decoded, with null turned into "".
                        UserGroup_Object gtugItem = (UserGroup_Object)(group.ToObject(typeof(UserGroup_Object)));
                        gtugItem.userName = Uri.UnescapeDataString((gtugItem.userName == null ? "" : gtugItem.userName));
                        gtugItem.groupName = Uri.UnescapeDataString((gtugItem.groupName == null ? "" : gtugItem.groupName));
                        UserGroups.Add(gtugItem);
                    }
                }
                UserLocks = new List<UserLock_Object>();
                if (json.Locks != null)
                {
                    // Locks are converted as a whole with no decoding, matching GetJSON, which
                    // writes lock fields unencoded.
                    UserLocks = (List<UserLock_Object>)json.Locks.ToObject(typeof(List<UserLock_Object>));
                }
                success = true;
            }
            catch
            {

            }
            // The result is false whenever the catch ran, including failures after some fields
            // were already set.
            return success;
        }

        /// <summary>
        /// Appends its X_LIST element to commandNode before adding any items, so an empty Devices
        /// still yields a list element and the reader still counts four. Each key becomes an X_PK
        /// child holding decimal.ToString(); for example, [3, 7] gives two X_PK children with the
        /// texts 3 and 7.
        /// </summary>
        void AddDevices(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode lastChild = doc.CreateElement(X_LIST);
            commandNode.AppendChild(lastChild);

            if (Devices != null && Devices.Count > 0)
            {
                foreach (decimal device in Devices)
                {
                    XmlNode noderecvburl = doc.CreateElement(X_PK);
                    noderecvburl.AppendChild(doc.CreateTextNode(device.ToString()));
                    lastChild.AppendChild(noderecvburl);
                }
            }
        }

        /// <summary>
        /// Replaces Devices with a new list built from the X_PK children. Convert.ToDecimal uses
        /// the current culture and throws on non-numeric text; InitfromXmlInternal's catch turns
        /// that into the Fail result.
        /// </summary>
        void GetDevices(ref XElement listNode)
        {
            Devices = null;
            Devices = new List<decimal>();
            var schedules = from el in listNode.Elements(X_PK)
                            select el;

            foreach (XElement element in schedules)
            {
                decimal newItem = Convert.ToDecimal(element.Value);
                Devices.Add(newItem);
            }
        }
        /// <summary>
        /// Uses the same list-first pattern. Each group becomes an X_GROUP element with groupPk
        /// under X_PK and groupName under X_GROUPNAME; userPk, userName and command are not
        /// written.
        /// </summary>
        void AddUserGroups(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode lastChild = doc.CreateElement(X_LIST);
            commandNode.AppendChild(lastChild);

            if (UserGroups != null && UserGroups.Count > 0)
            {
                foreach (UserGroup_Object ug in UserGroups)
                {
                    XmlNode groupNode = doc.CreateElement(X_GROUP);
                    XmlNode userPkNode = doc.CreateElement(X_PK);
                    userPkNode.AppendChild(doc.CreateTextNode(ug.groupPk.ToString()));
                    groupNode.AppendChild(userPkNode);
                    XmlNode nameNode = doc.CreateElement(X_GROUPNAME);
                    nameNode.AppendChild(doc.CreateTextNode(ug.groupName));
                    groupNode.AppendChild(nameNode);
                    lastChild.AppendChild(groupNode);
                }
            }
        }
        /// <summary>
        /// Rebuilds UserGroups from the X_GROUP children. The XML carries no command, so each entry
        /// gets None, and userPk and userName keep their defaults.
        /// </summary>
        void GetUserGroups(ref XElement listNode)
        {
            UserGroups = null;
            UserGroups = new List<UserGroup_Object>();
            var groupnodes = from el in listNode.Elements(X_GROUP)
                             select el;

            foreach (XElement groupnode in groupnodes)
            {
                UserGroup_Object newItem = new UserGroup_Object();
                newItem.groupPk = GetXmlValueDecimal(groupnode, X_PK);
                newItem.groupName = GetXmlValueString(groupnode, X_GROUPNAME);
                newItem.command = UserGroup_Command.None;
                UserGroups.Add(newItem);
            }
        }
        /// <summary>
        /// Builds the list element first and appends it only at the end. Because the method runs
        /// between AddUserGroups and AddUserLocks, the element still lands third. Each device's
        /// children hold the name, Pk under X_TAG1, type under X_TAG2, Version under X_TAG3, the
        /// icon under X_BYTES and the command under X_TAG4.
        /// </summary>
        void AddDeviceIcons(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode lastChild = doc.CreateElement(X_LIST);

            if (deviceIconCol != null && deviceIconCol.Count > 0)
            {
                foreach (DeviceIcon_Struct ds in deviceIconCol)
                {
                    XmlNode deviceNode = doc.CreateElement(X_DEVICE);
                    {
                        XmlNode node = doc.CreateElement(X_DEVICENAME);
                        node.AppendChild(doc.CreateTextNode(ds.DeviceName));
                        deviceNode.AppendChild(node);
                    }
                    {
                        XmlNode node = doc.CreateElement(X_TAG1);
                        node.AppendChild(doc.CreateTextNode(ds.Pk));
                        deviceNode.AppendChild(node);
                    }
                    {
                        XmlNode node = doc.CreateElement(X_TAG2);
                        node.AppendChild(doc.CreateTextNode((int)ds.type+""));
                        deviceNode.AppendChild(node);
                    }
                    {
                        XmlNode node = doc.CreateElement(X_TAG3);
                        node.AppendChild(doc.CreateTextNode(ds.Version+""));
                        deviceNode.AppendChild(node);
                    }

                    {
                        // If base64 conversion throws, for example on a null Icon, the X_BYTES
                        // element is still appended with no text, so one icon cannot abort GetXml.
                        XmlNode node = doc.CreateElement(X_BYTES);
                        try
                        {
                            string base64Model = Convert.ToBase64String(ds.Icon);
                            node.AppendChild(doc.CreateTextNode(base64Model));
                        }
                        catch
                        {

                        }
                        deviceNode.AppendChild(node);
                    }

                    {
                        XmlNode node = doc.CreateElement(X_TAG4);
                        node.AppendChild(doc.CreateTextNode((int)ds.command+""));
                        deviceNode.AppendChild(node);
                    }
                    lastChild.AppendChild(deviceNode);
                }
            }
            commandNode.AppendChild(lastChild);
        }

        /// <summary>
        /// Reads back the tags AddDeviceIcons writes, in the same roles, casting the stored
        /// integers back to the type and command enums.
        /// </summary>
        void GetDeviceIcons(ref XElement listNode)
        {
            deviceIconCol = null;
            deviceIconCol = new List<DeviceIcon_Struct>();

            var schedules = from el in listNode.Elements(X_DEVICE)
                            select el;

            foreach (XElement element in schedules)
            {
                DeviceIcon_Struct ds = new DeviceIcon_Struct();
                ds.DeviceName = GetXmlValueString(element, X_DEVICENAME);
                ds.Pk = GetXmlValueString(element, X_TAG1);
                ds.type = (DeviceIcon_Type)GetXmlValueInt(element, X_TAG2);
                ds.Version = GetXmlValueInt(element, X_TAG3);
                // The base64 text may be empty or absent because the writer can leave X_BYTES
                // without text.
                string base64Str = GetXmlValueString(element,X_BYTES);
                try
                {
                    // A failed decode sets Icon to null instead of ending the read, so the
                    // remaining devices are still loaded.
                    ds.Icon = Convert.FromBase64String(base64Str);
                }
                catch
                {
                    ds.Icon = null;
                }
                ds.command = (DeviceIcon_Com)GetXmlValueInt(element, X_TAG4);
                deviceIconCol.Add(ds);
            }
        }

        /// <summary>
        /// Uses the same list-first pattern. Each lock becomes an X_LOCK element with the type's
        /// integer under X_TAG1, the friendly name under X_TAG2, the expiry under X_TAG3 and the
        /// UTC expiry under X_EXPIRATIONDATEUTC. command is not written.
        /// </summary>
        void AddUserLocks(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode lastChild = doc.CreateElement(X_LIST);
            commandNode.AppendChild(lastChild);

            if (UserLocks != null && UserLocks.Count > 0)
            {
                foreach (UserLock_Object ug in UserLocks)
                {
                    XmlNode groupNode = doc.CreateElement(X_LOCK);
                    lastChild.AppendChild(groupNode);
                    XmlNode enumNode = doc.CreateElement(X_TAG1);
                    int enumInt = (int)ug.LockType;
                    enumNode.AppendChild(doc.CreateTextNode(enumInt.ToString()));
                    groupNode.AppendChild(enumNode);
                    XmlNode nameNode = doc.CreateElement(X_TAG2);
                    nameNode.AppendChild(doc.CreateTextNode(ug.LockType_FriendlyName));
                    groupNode.AppendChild(nameNode);
                    XmlNode expNode = doc.CreateElement(X_TAG3);
                    // A null expiry or DateTime.MinValue is written as empty text, which
                    // GetUserLocks reads back as null. Any other value uses the culture-dependent
                    // default ToString.
                    string expirationDate = (ug.ExpirationDate == null || ug.ExpirationDate == DateTime.MinValue) ? "" : ug.ExpirationDate.ToString();
                    expNode.AppendChild(doc.CreateTextNode(expirationDate));
                    groupNode.AppendChild(expNode);
                    XmlNode expUtcNode = doc.CreateElement(X_EXPIRATIONDATEUTC);
                    // The UTC node is also left empty whenever ExpirationDate is null or MinValue,
                    // whatever ExpirationDateUTC holds.
                    string expirationDateUTC = (ug.ExpirationDate == null || ug.ExpirationDate == DateTime.MinValue) ? "" : ug.ExpirationDateUTC.ToString();
                    expUtcNode.AppendChild(doc.CreateTextNode(expirationDateUTC));
                    groupNode.AppendChild(expUtcNode);
                }
            }
        }

        /// <summary>
        /// Rebuilds UserLocks from the X_LOCK children. command is not read, so it keeps whatever a
        /// new UserLock_Object starts with.
        /// </summary>
        void GetUserLocks(ref XElement listNode)
        {
            UserLocks = null;
            UserLocks = new List<UserLock_Object>();
            var groupnodes = from el in listNode.Elements(X_LOCK)
                             select el;

            foreach (XElement groupnode in groupnodes)
            {
                UserLock_Object newItem = new UserLock_Object();
                newItem.LockType = (UserLockType)GetXmlValueInt(groupnode, X_TAG1);
                newItem.LockType_FriendlyName = GetXmlValueString(groupnode, X_TAG2);
                string expDateStr = GetXmlValueString(groupnode, X_TAG3);
                // Empty text, as written for a missing or MinValue date, maps back to null.
                if (string.IsNullOrEmpty(expDateStr))
                {
                    newItem.ExpirationDate = null;
                }
                else
                {
                    // DateTime.Parse uses the current culture and throws on text it cannot read,
                    // which sends InitfromXmlInternal to its Fail path.
                    newItem.ExpirationDate = DateTime.Parse(expDateStr);
                }
                string expDateStrUTC = GetXmlValueString(groupnode, X_EXPIRATIONDATEUTC);
                if (string.IsNullOrEmpty(expDateStrUTC))
                {
                    newItem.ExpirationDateUTC = null;
                }
                else
                {
                    newItem.ExpirationDateUTC = DateTime.Parse(expDateStrUTC);
                }
                UserLocks.Add(newItem);
            }
        }
        /// <summary>
        /// Creates the document and root through base helpers, writes the command id and status as
        /// strings, then each scalar field as one level-2 element. It then writes the four lists in
        /// the order InitfromXmlInternal expects. Any exception returns null rather than partial
        /// bytes.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] rtnBytes = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);

                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_INSTPK, InstPk);
                AddXmlElementLevel2(ref doc, ref rootNode, X_INSTNAME, InstName);
                AddXmlElementLevel2(ref doc, ref rootNode, X_PK, UserPk);
                AddXmlElementLevel2(ref doc, ref rootNode, X_USERNAME, Username);
                AddXmlElementLevel2(ref doc, ref rootNode, X_PASSWORD, Password);
                AddXmlElementLevel2(ref doc, ref rootNode, X_PACSUSERPROFILEPK, pacsUserProfilePk);
                AddXmlElementLevel2(ref doc, ref rootNode, X_FULLNAME, FullName);
                AddXmlElementLevel2(ref doc, ref rootNode, X_VIEWALLPATIENTS, ViewAllPatients);
                AddXmlElementLevel2(ref doc, ref rootNode, X_SENDNOTIFICATIONS, SendNotifications);
                AddXmlElementLevel2(ref doc, ref rootNode, X_NOTIFICATIONPREFERENCE, NotificationPreference);
                AddXmlElementLevel2(ref doc, ref rootNode, X_PHYSICIANID, PhysicianID);
                AddXmlElementLevel2(ref doc, ref rootNode, X_SPECIALTIES, Specialties);
                AddXmlElementLevel2(ref doc, ref rootNode, X_EMAIL, Email);
                AddXmlElementLevel2(ref doc, ref rootNode, X_PHONE, Phone);
                AddXmlElementLevel2(ref doc, ref rootNode, X_STREET1, Street1);
                AddXmlElementLevel2(ref doc, ref rootNode, X_STREET2, Street2);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COUNTRY, Country);
                AddXmlElementLevel2(ref doc, ref rootNode, X_CITY, City);
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATEPROV, Stateprov);
                AddXmlElementLevel2(ref doc, ref rootNode, X_ZIP, Zip);
                AddXmlElementLevel2(ref doc, ref rootNode, X_SIPADDRESS, SipAddress);
                AddXmlElementLevel2(ref doc, ref rootNode, X_GUID, ADGuid);
                AddXmlElementLevel2(ref doc, ref rootNode, X_LASTACTIVITY, LastActivity);
                // This order of Devices, groups, icons and locks is the positional contract the
                // reader uses with listNodes[0] through listNodes[3]; reordering these calls
                // breaks reading.
                AddDevices(ref doc, ref rootNode);
                AddUserGroups(ref doc, ref rootNode);
                AddDeviceIcons(ref doc, ref rootNode);
                AddUserLocks(ref doc, ref rootNode);
                rtnBytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                rtnBytes = null;
            }
            return rtnBytes;
        }

        /// <summary>
        /// Stores the given command and parses the content only for GetUserAttrRespCmd. Any other
        /// command, or any exception while reading, resets the message through the three-argument
        /// Init to Unknown endpoints with Fail status.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                base.CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.GetUserAttrRespCmd)
                {
                    // The status is read as an integer and cast to the result enum, mirroring the
                    // string GetXml writes through StatusResultId2Str.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)status;
                    InstPk = GetXmlValueDecimal(abstracts, X_INSTPK);
                    InstName = GetXmlValueString(abstracts, X_INSTNAME);
                    UserPk = GetXmlValueDecimal(abstracts, X_PK);
                    Username = GetXmlValueString(abstracts, X_USERNAME);
                    Password = GetXmlValueString(abstracts, X_PASSWORD);
                    pacsUserProfilePk = GetXmlValueDecimal(abstracts, X_PACSUSERPROFILEPK);
                    FullName = GetXmlValueString(abstracts, X_FULLNAME);
                    ViewAllPatients = GetXmlValueBool(abstracts, X_VIEWALLPATIENTS);
                    SendNotifications = GetXmlValueBool(abstracts, X_SENDNOTIFICATIONS);
                    NotificationPreference = GetXmlValueInt(abstracts, X_NOTIFICATIONPREFERENCE);
                    PhysicianID = GetXmlValueString(abstracts, X_PHYSICIANID);
                    Specialties = GetXmlValueString(abstracts, X_SPECIALTIES);
                    Email = GetXmlValueString(abstracts, X_EMAIL);
                    Phone = GetXmlValueString(abstracts, X_PHONE);
                    Street1 = GetXmlValueString(abstracts, X_STREET1);
                    Street2 = GetXmlValueString(abstracts, X_STREET2);
                    Country = GetXmlValueString(abstracts, X_COUNTRY);
                    City = GetXmlValueString(abstracts, X_CITY);
                    Stateprov = GetXmlValueString(abstracts, X_STATEPROV);
                    Zip = GetXmlValueString(abstracts, X_ZIP);
                    SipAddress = GetXmlValueString(abstracts, X_SIPADDRESS);
                    ADGuid = GetXmlValueString(abstracts, X_GUID);
                    LastActivity = GetXmlValueString(abstracts, X_LASTACTIVITY);

                    // All four lists share the X_LIST tag, so they are matched by position, not by
                    // name. With any count other than four, none of them is read and the list
                    // fields keep their earlier values.
                    XElement[] listNodes = abstracts.Elements(X_LIST).Select(el => el).ToArray();
                    if (listNodes != null && listNodes.Length == 4)
                    {
                        GetDevices(ref listNodes[0]);
                        GetUserGroups(ref listNodes[1]);
                        GetDeviceIcons(ref listNodes[2]);
                        GetUserLocks(ref listNodes[3]);
                    }
                }
                else
                {
                    // Reached for any other command id; the message is marked Fail without reading
                    // fields.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Reached when a helper, cast or parse throws. Fields assigned before the failure
                // are reset only as far as that Init call resets them.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
            return;
        }
    }
}
