/*
 * Carries a request to update one user account: credentials, profile, contact and address fields,
 * plus lists of device keys, group memberships and account locks. It converts that state to and
 * from three wire forms. GetTransportByteStream hands the whole object to the base class's
 * byte-stream routine. GetJSON and InitFromJSON write and read a hand-built JSON text whose
 * strings are percent-encoded. GetXml and InitfromXmlInternal write and read an XML form in which
 * the three lists are sibling X_LIST elements in the fixed order devices, groups, locks, and the
 * reader relies on that order and count.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

using System.Runtime.Serialization.Formatters.Binary;

using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// The attribute marks instances for the runtime's serialization, so every public field below,
    /// lists included, is part of the state carried by the message.
    /// </summary>
    [Serializable()]
    public class UpdateUser3Req : BaseMessage<UpdateUser3Req>
    {
        /// <summary>
        /// Starts at -1 in the constructor. In XML it is written at root level under X_PK, the same
        /// element name used for each device key, which differs only by being nested inside the
        /// first list.
        /// </summary>
        public decimal UserPk;
        public string UserName;
        public string Password;
        public string HashedPassword;
        /// <summary>
        /// Unlike UserPk, this key starts at 0 rather than -1.
        /// </summary>
        public decimal pacsUserProfilePk;
        public string FullName;
        public string Email;
        public string Phone;
        public string Street1;
        public string Street2;
        public string Country;
        public string City;
        public string Stateprov;
        public string Zip;
        /// <summary>
        /// Device keys are held as decimals. JSON writes them as bare numbers and XML writes each
        /// one as an X_PK child of the first X_LIST.
        /// </summary>
        public List<decimal> Devices;
        public List<UserGroup_Object> UserGroups;
        public List<UserLock_Object> UserLocks;
        public string SipAddress;
        public bool SendNotifications;
        /// <summary>
        /// A value of -1 marks the preference as unset. The constructor uses it, and both readers
        /// fall back to it when the value is absent.
        /// </summary>
        public int NotificationPreference;
        public string PhysicianID;
        public string Specialties;
        public bool ViewAllPatients;
        public string ADGuid;
        /// <summary>
        /// Gives every string "" and every list an empty instance, so GetJSON and GetXml can run on
        /// a fresh object without first calling Init.
        /// </summary>
        public UpdateUser3Req()
        {
            CommandId = CapSureRemoteCmd.UpdateUser3ReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            UserPk = -1;
            UserName = "";
            Password = "";
            HashedPassword = "";
            pacsUserProfilePk = 0;
            FullName = "";
            Email = "";
            Phone = "";
            Street1 = "";
            Street2 = "";
            Country = "";
            City = "";
            Stateprov = "";
            Zip = "";
            Devices = new List<decimal>();
            UserGroups = new List<UserGroup_Object>();
            UserLocks = new List<UserLock_Object>();
            SipAddress = "";
            ViewAllPatients = false;
            SendNotifications = false;
            NotificationPreference = -1;
            PhysicianID = "";
            Specialties = "";
            ADGuid = "";
        }
        /// <summary>
        /// Assigns each argument as given with no null replacement, so a null string or list passed
        /// here stays null. The lists are stored by reference, so later changes to the caller's
        /// list appear in this message. CommandId is left at the constructor's value.
        /// </summary>
        public void Init(
            ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint
            , decimal userpk, string userName, string password, string hashedpassword, decimal pupPk, string fullname, bool viewAllPat, bool sendNotif, int notifPref, string physId, string spec, string email, string phone, string street1, string street2, string country, string city, string stateprov, string zip, string sip
            , string adguid, List<decimal> devices, List<UserGroup_Object> usergroups, List<UserLock_Object> userlocks
        )
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            UserPk = userpk;
            UserName = userName;
            Password = password;
            HashedPassword = hashedpassword;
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

            // The status is reset to NoStatus, so a reused instance does not keep a result from an
            // earlier exchange.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }
        /// <summary>
        /// The binary transport form is produced by the base class from this whole instance.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Builds the JSON by string concatenation, escaping every text value with
        /// Uri.EscapeDataString. For example "a b\"c" becomes "a%20b%22c", so quotes and
        /// backslashes cannot break a JSON string. InitFromJSON reverses this with
        /// UnescapeDataString.
        /// </summary>
        public string GetJSON()
        {
            // The key for UserName is spelled "Username", and InitFromJSON reads that same
            // spelling. Booleans are lowered because bool.ToString gives "True"/"False". From
            // FullName onward a null string is written as "".
            string json = "{\"UserPk\":" + UserPk + ",\"Username\":\"" + Uri.EscapeDataString(UserName) + "\",\"Password\":\"" + Uri.EscapeDataString(Password) + "\",\"HashedPassword\":\"" + Uri.EscapeDataString(HashedPassword) + "\",\"pacsUserProfilePk\":" + pacsUserProfilePk + ",\"FullName\":\"" + Uri.EscapeDataString(FullName ?? "") + "\",\"ViewAllPatients\":" + ViewAllPatients.ToString().ToLower() + ",\"SendNotifications\":" + SendNotifications.ToString().ToLower() + ",\"NotificationPreference\":" + NotificationPreference + ",\"PhysicianID\":\"" + Uri.EscapeDataString(PhysicianID ?? "") + "\",\"Specialties\":\"" + Uri.EscapeDataString(Specialties ?? "") + "\",\"Email\":\"" + Uri.EscapeDataString(Email ?? "") + "\",\"Phone\":\"" + Uri.EscapeDataString(Phone ?? "") + "\",\"Street1\":\"" + Uri.EscapeDataString(Street1 ?? "") + "\",\"Street2\":\"" + Uri.EscapeDataString(Street2 ?? "") + "\",\"Country\":\"" + Uri.EscapeDataString(Country ?? "") + "\",\"City\":\"" + Uri.EscapeDataString(City ?? "") + "\",\"Stateprov\":\"" + Uri.EscapeDataString(Stateprov ?? "") + "\",\"Zip\":\"" + Uri.EscapeDataString(Zip ?? "") + "\",\"SipAddress\":\"" + Uri.EscapeDataString(SipAddress ?? "") + "\",\"ADGuid\":\"" + Uri.EscapeDataString(ADGuid ?? "") + "\",";
            json += "\"Devices\":[";
            // A null or empty list writes "[]". Otherwise a comma follows every element but the
            // last, so [3, 7, 9] becomes "3,7,9".
            if (Devices != null && Devices.Count > 0)
            {
                for (int i = 0; i < Devices.Count; i++)
                {
                    json += Devices[i];
                    if (i != (Devices.Count - 1))
                    {
                        json += ",";
                    }
                }
            }
            json += "],";
            json += "\"Groups\":[";
            if (UserGroups != null && UserGroups.Count > 0)
            {
                for (int i = 0; i < UserGroups.Count; i++)
                {
                    UserGroup_Object group = UserGroups[i];

                    // Each group becomes an object with userPk, userName, groupPk, groupName and
                    // the command as its integer value. Both names are percent-encoded like the
                    // top-level strings.
                    string userGroup = "{\"userPk\":" + group.userPk + ",\"userName\":\"" + Uri.EscapeDataString(group.userName ?? "") + "\",\"groupPk\":" + group.groupPk + ",\"groupName\":\"" + Uri.EscapeDataString(group.groupName ?? "") + "\",\"command\":" + ((int)group.command) + "}";
                    json += userGroup;
                    if (i != (UserGroups.Count - 1))
                    {
                        json += ",";
                    }
                }
            }
            json += "],";
            json += "\"Locks\":[";
            if (UserLocks != null && UserLocks.Count > 0)
            {
                for (int i = 0; i < UserLocks.Count; i++)
                {
                    UserLock_Object userLockObj = UserLocks[i];

                    string userLock = "{\"LockType_FriendlyName\":\"" + userLockObj.LockType_FriendlyName + "\",";
                    // The two date keys appear only for non-null dates, and "command" always comes
                    // last, so no trailing comma is left. A lock with no dates gives
                    // {"LockType_FriendlyName":"X","command":1} for a command value of 1.
                    if (userLockObj.ExpirationDate != null)
                    {
                        userLock += "\"ExpirationDate\":\"" + userLockObj.ExpirationDate.ToString() + "\",";
                    }
                    if (userLockObj.ExpirationDateUTC != null)
                    {
                        userLock += "\"ExpirationDateUTC\":\"" + userLockObj.ExpirationDateUTC.ToString() + "\",";
                    }
                    userLock += "\"command\":" + ((int)userLockObj.command) + "}";
                    json += userLock;
                    if (i != (UserLocks.Count - 1))
                    {
                        json += ",";
                    }
                }
            }
            // Closes the Locks array and then the outer object opened at the start of the text.
            json += "]}";
            return json;
        }
        /// <summary>
        /// Reads the fields from a dynamic JSON tree using the key names GetJSON writes, after
        /// letting the base class read its own part. Any exception ends the read and returns false.
        /// Fields assigned before the failing step keep their new values.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool result = false;
            try
            {
                // Direct casts are used for the required values, so a missing or mistyped UserPk,
                // Username, password field, pacsUserProfilePk or boolean throws and leads to a
                // false result.
                UserPk = (decimal)json_o.UserPk;
                UserName = Uri.UnescapeDataString((string)json_o.Username);
                Password = Uri.UnescapeDataString((string)json_o.Password);
                HashedPassword = Uri.UnescapeDataString((string)json_o.HashedPassword);
                pacsUserProfilePk = (decimal)json_o.pacsUserProfilePk;
                // The null-coalescing operator applies to the cast string, so an absent or null
                // value becomes "" before unescaping.
                FullName = Uri.UnescapeDataString((string)json_o.FullName ?? "");
                ViewAllPatients = (bool)json_o.ViewAllPatients;
                SendNotifications = (bool)json_o.SendNotifications;
                // An absent or null preference maps to -1, the same unset marker the constructor
                // uses.
                if (json_o.NotificationPreference == null)
                {
                    NotificationPreference = -1;
                }
                else
                {
                    NotificationPreference = (int)json_o.NotificationPreference;
                }
                PhysicianID = Uri.UnescapeDataString((string)json_o.PhysicianID ?? "");
                Specialties = Uri.UnescapeDataString((string)json_o.Specialties ?? "");
                Email = Uri.UnescapeDataString((string)json_o.Email ?? "");
                Phone = Uri.UnescapeDataString((string)json_o.Phone ?? "");
                Street1 = Uri.UnescapeDataString((string)json_o.Street1 ?? "");
                Street2 = Uri.UnescapeDataString((string)json_o.Street2 ?? "");
                Country = Uri.UnescapeDataString((string)json_o.Country ?? "");
                City = Uri.UnescapeDataString((string)json_o.City ?? "");
                Stateprov = Uri.UnescapeDataString((string)json_o.Stateprov ?? "");
                Zip = Uri.UnescapeDataString((string)json_o.Zip ?? "");
                SipAddress = Uri.UnescapeDataString((string)json_o.SipAddress ?? "");
                ADGuid = Uri.UnescapeDataString((string)json_o.ADGuid ?? "");
                // Each list is reset to empty before the optional replacement, so an absent key
                // leaves an empty list rather than the previous contents.
                Devices = new List<decimal>();
                if(json_o.Devices != null)
                {
                    Devices = (List<decimal>)json_o.Devices.ToObject<List<decimal>>();
                }
                UserGroups = new List<UserGroup_Object>();
                if(json_o.Groups != null)
                {
                    // Each group node is converted on its own so its two names can be
                    // percent-decoded, undoing the encoding GetJSON applied to them.
                    foreach (var gro in json_o.Groups)
                    {
                        UserGroup_Object ugr = (UserGroup_Object)gro.ToObject<UserGroup_Object>();
                        ugr.userName = Uri.UnescapeDataString(ugr.userName ?? "");
                        ugr.groupName = Uri.UnescapeDataString(ugr.groupName ?? "");
                        UserGroups.Add(ugr);
                    }
                }
                UserLocks = new List<UserLock_Object>();
                if (json_o.Locks != null)
                {
                    // Locks are converted in one step, and no unescaping is applied to their
                    // fields.
                    UserLocks = (List<UserLock_Object>)json_o.Locks.ToObject<List<UserLock_Object>>();
                }
                // Set only when every step above has completed.
                result = true;
            }
            catch (Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// Always appends one X_LIST element, even for a null or empty list. This keeps the
        /// three-list count that InitfromXmlInternal checks before reading any list.
        /// </summary>
        void AddDevices(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode deviceNode = doc.CreateElement(X_LIST);
            if (Devices != null && Devices.Count > 0)
            {
                foreach (decimal d in Devices)
                {
                    XmlNode element = doc.CreateElement(X_PK);
                    element.AppendChild(doc.CreateTextNode(d.ToString()));
                    deviceNode.AppendChild(element);
                }
            }
            commandNode.AppendChild(deviceNode);
        }
        /// <summary>
        /// Writes only groups whose command is not None. Each written group holds groupPk under
        /// X_PK and the command's integer under X_TAG1. userPk and both names are not written to
        /// XML, and the X_LIST element is appended even when no group qualifies.
        /// </summary>
        void AddUserGroups(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode groupNode = doc.CreateElement(X_LIST);
            if (UserGroups != null && UserGroups.Count > 0)
            {
                foreach (UserGroup_Object g in UserGroups)
                {
                    if (g.command != UserGroup_Command.None)
                    {
                        XmlNode element = doc.CreateElement(X_GROUP);
                        XmlNode pk = doc.CreateElement(X_PK);
                        pk.AppendChild(doc.CreateTextNode(g.groupPk.ToString()));
                        element.AppendChild(pk);
                        XmlNode accessAdd = doc.CreateElement(X_TAG1);
                        accessAdd.AppendChild(doc.CreateTextNode(((int)g.command).ToString()));
                        element.AppendChild(accessAdd);
                        groupNode.AppendChild(element);
                    }
                }
            }
            commandNode.AppendChild(groupNode);
        }
        /// <summary>
        /// Replaces Devices with the X_PK children of the given list node. Entries that
        /// Convert.ToDecimal rejects are skipped, so texts "12", "x", "5" give [12, 5].
        /// </summary>
        void GetDevices(ref XElement listNode)
        {
            Devices = null;
            Devices = new List<decimal>();
            IEnumerable<XElement> assigmentList = from el in listNode.Elements(X_PK) select el;
            foreach (XElement pk in assigmentList)
            {
                try
                {
                    decimal value = Convert.ToDecimal(pk.Value);
                    Devices.Add(value);
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Rebuilds the groups from X_GROUP children, reading back only groupPk and command to
        /// mirror AddUserGroups. The other group fields keep whatever UserGroup_Object's
        /// constructor gives them.
        /// </summary>
        void GetUserGroups(ref XElement listNode)
        {
            UserGroups = null;
            UserGroups = new List<UserGroup_Object>();
            IEnumerable<XElement> groupList = from el in listNode.Elements(X_GROUP) select el;
            foreach (XElement group in groupList)
            {
                UserGroup_Object ugr = new UserGroup_Object();
                ugr.groupPk = GetXmlValueDecimal(group, X_PK);
                ugr.command = (UserGroup_Command)GetXmlValueInt(group, X_TAG1);
                UserGroups.Add(ugr);
            }
        }
        /// <summary>
        /// Appends the third X_LIST before filling it. Appending adds the node by reference, so
        /// lock nodes added afterwards still land inside it. Each lock holds its type under X_TAG1,
        /// the local expiration under X_TAG2, the UTC expiration, and the command under X_TAG3.
        /// </summary>
        void AddUserLocks(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode lockList = doc.CreateElement(X_LIST);
            commandNode.AppendChild(lockList);
            if (UserLocks != null && UserLocks.Count > 0)
            {
                foreach (UserLock_Object userLock in UserLocks)
                {
                    XmlNode lockNode = doc.CreateElement(X_LOCK);
                    lockList.AppendChild(lockNode);
                    XmlNode lockType = doc.CreateElement(X_TAG1);
                    lockType.AppendChild(doc.CreateTextNode(((int)userLock.LockType).ToString()));
                    lockNode.AppendChild(lockType);
                    XmlNode expirationDate = doc.CreateElement(X_TAG2);
                    // A null or DateTime.MinValue expiration is written as empty text, which
                    // GetUserLocks reads back as null.
                    expirationDate.AppendChild(doc.CreateTextNode(userLock.ExpirationDate == null || userLock.ExpirationDate == DateTime.MinValue ? "" : ((DateTime)userLock.ExpirationDate).ToString()));
                    lockNode.AppendChild(expirationDate);
                    var expirationDateUTCNode = doc.CreateElement(X_EXPIRATIONDATEUTC);
                    // Whether the UTC element is empty depends on ExpirationDate, not on
                    // ExpirationDateUTC. A lock with no local date therefore writes an empty UTC
                    // value even if ExpirationDateUTC is set.
                    expirationDateUTCNode.AppendChild(doc.CreateTextNode(userLock.ExpirationDate == null || userLock.ExpirationDate == DateTime.MinValue ? "" : userLock.ExpirationDateUTC.ToString()));
                    lockNode.AppendChild(expirationDateUTCNode);
                    XmlNode command = doc.CreateElement(X_TAG3);
                    command.AppendChild(doc.CreateTextNode(((int)userLock.command).ToString()));
                    lockNode.AppendChild(command);
                }
            }
        }
        /// <summary>
        /// Rebuilds the locks from X_LOCK children. Empty or absent date text becomes null, and
        /// other text goes through DateTime.Parse. Text that Parse rejects throws out of this
        /// method and is caught in InitfromXmlInternal.
        /// </summary>
        void GetUserLocks(ref XElement listNode)
        {
            UserLocks = null;
            UserLocks = new List<UserLock_Object>();
            IEnumerable<XElement> lockList = from el in listNode.Elements(X_LOCK) select el;
            foreach (XElement userLock in lockList)
            {
                UserLock_Object lockObj = new UserLock_Object();
                lockObj.LockType = (UserLockType)GetXmlValueInt(userLock, X_TAG1);
                string ed = GetXmlValueString(userLock, X_TAG2);
                if (string.IsNullOrEmpty(ed))
                {
                    lockObj.ExpirationDate = null;
                }
                else
                {
                    lockObj.ExpirationDate = DateTime.Parse(ed);
                }
                string uted = GetXmlValueString(userLock, X_EXPIRATIONDATEUTC);
                if (string.IsNullOrEmpty(uted))
                {
                    lockObj.ExpirationDateUTC = null;
                }
                else
                {
                    lockObj.ExpirationDateUTC = DateTime.Parse(uted);
                }
                lockObj.command = (UserLock_Command)GetXmlValueInt(userLock, X_TAG3);
                UserLocks.Add(lockObj);
            }
        }
        /// <summary>
        /// Writes the root children in a fixed order: command id and status, then the scalar
        /// fields, then the three lists. InitfromXmlInternal depends on that list order. Any
        /// exception yields null instead of a partial document, so callers must check for null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] result = null;
            XmlDocument doc = null;
            XmlNode root = null;
            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_PK, UserPk);
                AddXmlElementLevel2(ref doc, ref root, X_USERNAME, UserName);
                AddXmlElementLevel2(ref doc, ref root, X_PASSWORD, Password);
                AddXmlElementLevel2(ref doc, ref root, X_HASHEDPASSWORD, HashedPassword);
                AddXmlElementLevel2(ref doc, ref root, X_PACSUSERPROFILEPK, pacsUserProfilePk);
                AddXmlElementLevel2(ref doc, ref root, X_FULLNAME, FullName);
                AddXmlElementLevel2(ref doc, ref root, X_VIEWALLPATIENTS, ViewAllPatients);
                AddXmlElementLevel2(ref doc, ref root, X_SENDNOTIFICATIONS, SendNotifications);
                AddXmlElementLevel2(ref doc, ref root, X_NOTIFICATIONPREFERENCE, NotificationPreference);
                AddXmlElementLevel2(ref doc, ref root, X_PHYSICIANID, PhysicianID);
                AddXmlElementLevel2(ref doc, ref root, X_SPECIALTIES, Specialties);
                AddXmlElementLevel2(ref doc, ref root, X_EMAIL, Email);
                AddXmlElementLevel2(ref doc, ref root, X_PHONE, Phone);
                AddXmlElementLevel2(ref doc, ref root, X_STREET1, Street1);
                AddXmlElementLevel2(ref doc, ref root, X_STREET2, Street2);
                AddXmlElementLevel2(ref doc, ref root, X_COUNTRY, Country);
                AddXmlElementLevel2(ref doc, ref root, X_CITY, City);
                AddXmlElementLevel2(ref doc, ref root, X_STATEPROV, Stateprov);
                AddXmlElementLevel2(ref doc, ref root, X_ZIP, Zip);
                AddXmlElementLevel2(ref doc, ref root, X_SIPADDRESS, SipAddress);
                AddXmlElementLevel2(ref doc, ref root, X_GUID, ADGuid);
                AddDevices(ref doc, ref root);
                AddUserGroups(ref doc, ref root);
                AddUserLocks(ref doc, ref root);
                result = XmlDocument2ByteArray(doc);
            }
            catch
            {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Records the received command id first. Fields are read only for UpdateUser3ReqCmd. Any
        /// other command, or an exception while reading, instead calls the base Init with a Fail
        /// status.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Check if command received is UpdateUser3Req
                if (CommandId == CapSureRemoteCmd.UpdateUser3ReqCmd)
                {
                    int statusValue = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusValue;
                    UserPk = GetXmlValueDecimal(abstracts, X_PK);
                    UserName = GetXmlValueString(abstracts, X_USERNAME);
                    Password = GetXmlValueString(abstracts, X_PASSWORD);
                    HashedPassword = GetXmlValueString(abstracts, X_HASHEDPASSWORD);
                    pacsUserProfilePk = GetXmlValueDecimal(abstracts, X_PACSUSERPROFILEPK);
                    FullName = GetXmlValueString(abstracts, X_FULLNAME);
                    ViewAllPatients = GetXmlValueBool(abstracts, X_VIEWALLPATIENTS);
                    SendNotifications = GetXmlValueBool(abstracts, X_SENDNOTIFICATIONS);
                    // A missing preference element maps to -1, matching the JSON reader and the
                    // constructor default.
                    if (GetXmlValueString(abstracts, X_NOTIFICATIONPREFERENCE) == null)
                    {
                        NotificationPreference = -1;
                    }
                    else
                    {
                        NotificationPreference = GetXmlValueInt(abstracts, X_NOTIFICATIONPREFERENCE);
                    }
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
                    // Getting List Elements
                    IEnumerable<XElement> elementsList = from el in abstracts.Elements(X_LIST) select el;
                    XElement[] listNodes = elementsList.ToArray();
                    // The lists are matched by position, in the order GetXml writes them. If there
                    // are not exactly three X_LIST elements, none is read and Devices, UserGroups
                    // and UserLocks keep their current values.
                    if (listNodes != null && listNodes.Length == 3)
                    {
                        GetDevices(ref listNodes[0]);
                        GetUserGroups(ref listNodes[1]);
                        GetUserLocks(ref listNodes[2]);
                    }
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
