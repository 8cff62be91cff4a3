/*
 * Holds one request to update a user's account: credentials, profile reference, contact and
 * address fields, plus lists of device keys, group changes and lock changes. The constructor or
 * Init fills the fields. The message then travels as a base-class byte stream, as hand-built JSON,
 * or as an XML document. InitFromJSON and InitfromXmlInternal rebuild the same fields from those
 * forms. The JSON and XML forms differ in content: JSON keeps user and group names and lock
 * friendly names, while XML keeps only group keys, lock types and the commands. The XML form
 * relies on the positional order of its three list elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex {
    /// <summary>
    /// Request message for a user update, tied to the UpdateUserReqCmd command id set in the
    /// constructor and checked again when reading XML.
    /// </summary>
    [Serializable()]
    public class UpdateUserReq : BaseMessage<UpdateUserReq> {
        public decimal UserPk;
        public string UserName;
        public string Password;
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
        public List<decimal> Devices;
        public List<UserGroup_Object> UserGroups;
        public List<UserLock_Object> UserLocks;

        /// <summary>
        /// Starts from a blank request with Unknown endpoints, UserPk -1 and pacsUserProfilePk 0.
        /// Every string is empty and every list is an empty, non-null list, so serializing an
        /// untouched instance needs no null handling.
        /// </summary>
        public UpdateUserReq() : base() {
            CommandId = CapSureRemoteCmd.UpdateUserReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            UserPk = -1;
            UserName = "";
            Password = "";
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
        }

        /// <summary>
        /// Overwrites every field in one call and resets StatusResultId to NoStatus. The three
        /// lists are stored as the caller's references, not copies, so later changes by the caller
        /// show up in this message. Null lists are accepted; the serializers check for null before
        /// walking them.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal userpk,
            string userName, string password, decimal pupPk,
            string fullname, string email, string phone, string street1, string street2, string country, string city,
            string stateprov, string zip, List<decimal> devices,
            List<UserGroup_Object> usergroups, List<UserLock_Object> userlocks) {

            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            UserPk = userpk;
            UserName = userName;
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
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Delegates to the base class's generic byte-stream encoder, passing this instance.
        /// </summary>
        public override byte[] GetTransportByteStream() {
            return GetByteStream(this);
        }

        /// <summary>
        /// Builds the JSON text by string concatenation, not with a serializer. String values are
        /// percent-encoded with Uri.EscapeDataString, so quotes and other special characters cannot
        /// break the JSON. The keys must match what InitFromJSON reads: note "Username", "Groups"
        /// and "Locks" rather than the field names.
        /// </summary>
        public string GetJSON() {
            string msg = "{" +
                "\"UserPk\":" + UserPk +
                ",\"Username\":\"" + Uri.EscapeDataString(UserName) + "\"" +
                ",\"Password\":\"" + Uri.EscapeDataString(Password) + "\"" +
                ",\"pacsUserProfilePk\":" + pacsUserProfilePk +
                ",\"FullName\":\"" + Uri.EscapeDataString(FullName ?? "") + "\"" +
                ",\"Email\":\"" + Uri.EscapeDataString(Email ?? "") + "\"" +
                ",\"Phone\":\"" + Uri.EscapeDataString(Phone ?? "") + "\"" +
                ",\"Street1\":\"" + Uri.EscapeDataString(Street1 ?? "") + "\"" +
                ",\"Street2\":\"" + Uri.EscapeDataString(Street2 ?? "") + "\"" +
                ",\"Country\":\"" + Uri.EscapeDataString(Country ?? "") + "\"" +
                ",\"City\":\"" + Uri.EscapeDataString(City ?? "") + "\"" +
                ",\"Stateprov\":\"" + Uri.EscapeDataString(Stateprov ?? "") + "\"" +
                ",\"Zip\":\"" + Uri.EscapeDataString(Zip ?? "") + "\"" +
                ",";

            // Devices are written as bare numbers with commas only between items, e.g. [5, 7]
            // gives "Devices":[5,7], and a null or empty list gives "Devices":[],.
            msg += "\"Devices\":[";
            if (Devices != null && Devices.Count > 0) {
                for (int i = 0; i < Devices.Count; i++) {
                    msg += Devices[i];
                    if (i != Devices.Count - 1) {
                        msg += ",";
                    }
                }
            }
            msg += "],";


            msg += "\"Groups\":[";
            if (UserGroups != null && UserGroups.Count > 0) {
                for (int i = 0; i < UserGroups.Count; i++) {
                    UserGroup_Object ug = UserGroups[i];
                    // Each group becomes an object with its user and group keys, percent-encoded
                    // names, and the command enum as its integer value.
                    string s = "{" +
                        "\"userPk\":" + ug.userPk +
                        ",\"userName\":\"" + Uri.EscapeDataString(ug.userName ?? "") + "\"" +
                        ",\"groupPk\":" + ug.groupPk +
                        ",\"groupName\":\"" + Uri.EscapeDataString(ug.groupName ?? "") + "\"" +
                        ",\"command\":" + (int)ug.command +
                        "}";

                    msg += s;
                    if (i != UserGroups.Count - 1) {
                        msg += ",";
                    }
                }
            }
            msg += "],";

            msg += "\"Locks\":[";
            if (UserLocks != null && UserLocks.Count > 0) {
                for (int i = 0; i < UserLocks.Count; i++) {
                    UserLock_Object ul = UserLocks[i];
                    // Lock entries carry the friendly name, the expiration date formatted with the
                    // invariant culture, and the command as an integer. The numeric LockType
                    // itself is not written here.
                    string s = "{" +
                        "\"LockType_FriendlyName\":\"" + ul.LockType_FriendlyName + "\"" +
                        ",\"ExpirationDate\":\"" + string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", ul.ExpirationDate) + "\"" +
                        ",\"command\":" + (int)ul.command +
                        "}";

                    msg += s;
                    if (i != UserLocks.Count - 1) {
                        msg += ",";
                    }
                }
            }
            // Closes the Locks array and the outer object; the Locks array is always the last
            // member.
            msg += "]" +
                "}";

            return msg;
        }

        /// <summary>
        /// Reads the fields back from a dynamically typed JSON object using the keys GetJSON
        /// writes, and unescapes the percent-encoded strings. Any exception, such as a missing key
        /// or a failed cast, is swallowed and the method returns false. Fields assigned before the
        /// failing step keep their new values.
        /// </summary>
        public override bool InitFromJSON(object json_o) {
            base.InitFromJSON(json_o);
            bool b = false;

            try {
                this.UserPk = (decimal)(((dynamic)json_o).UserPk);
                this.UserName = Uri.UnescapeDataString((string)(((dynamic)json_o).Username));
                this.Password = Uri.UnescapeDataString((string)(((dynamic)json_o).Password));
                this.pacsUserProfilePk = (decimal)(((dynamic)json_o).pacsUserProfilePk);
                // For these optional strings, a null value becomes empty before unescaping, so an
                // absent or null property yields "" rather than an exception.
                this.FullName = Uri.UnescapeDataString((string)(((dynamic)json_o).FullName) ?? "");
                this.Email = Uri.UnescapeDataString((string)(((dynamic)json_o).Email) ?? "");
                this.Phone = Uri.UnescapeDataString((string)(((dynamic)json_o).Phone) ?? "");
                this.Street1 = Uri.UnescapeDataString((string)(((dynamic)json_o).Street1) ?? "");
                this.Street2 = Uri.UnescapeDataString((string)(((dynamic)json_o).Street2) ?? "");
                this.Country = Uri.UnescapeDataString((string)(((dynamic)json_o).Country) ?? "");
                this.City = Uri.UnescapeDataString((string)(((dynamic)json_o).City) ?? "");
                this.Stateprov = Uri.UnescapeDataString((string)(((dynamic)json_o).Stateprov) ?? "");
                this.Zip = Uri.UnescapeDataString((string)(((dynamic)json_o).Zip) ?? "");

                // Each list is reset to empty first, so a missing or null array in the JSON leaves
                // an empty list rather than the previous contents.
                Devices = new List<decimal>();
                if (((dynamic)json_o).Devices != null) {
                    Devices = ((dynamic)json_o).Devices.ToObject<List<decimal>>();
                }

                UserGroups = new List<UserGroup_Object>();
                if (((dynamic)json_o).Groups != null) {
                    foreach (var o in ((dynamic)json_o).Groups) {
                        // Group names were percent-encoded by GetJSON, so they are decoded after
                        // conversion; lock entries get no such decoding step.
                        UserGroup_Object ar = o.ToObject<UserGroup_Object>();
                        ar.userName = Uri.UnescapeDataString(ar.userName ?? "");
                        ar.groupName = Uri.UnescapeDataString(ar.groupName ?? "");
                        UserGroups.Add(ar);
                    }
                }

                UserLocks = new List<UserLock_Object>();
                if (((dynamic)json_o).Locks != null) {
                    UserLocks = ((dynamic)json_o).Locks.ToObject<List<UserLock_Object>>();
                }
                b = true;
            } catch (Exception) {
            }
            return b;
        }

        /// <summary>
        /// Appends one X_LIST element with an X_PK child for each device key. The list element is
        /// added even when there are no devices, because the reader locates lists by position and
        /// needs all three present.
        /// </summary>
        private void AddDevices(ref XmlDocument doc, ref XmlNode commandNode) {

            XmlNode listNode = doc.CreateElement(X_LIST);
            if (Devices != null && Devices.Count > 0) {
                foreach (decimal d in Devices) {
                    XmlNode x_xx_pk = doc.CreateElement(X_PK);
                    x_xx_pk.AppendChild(doc.CreateTextNode(d.ToString()));
                    listNode.AppendChild(x_xx_pk);
                }
            }

            commandNode.AppendChild(listNode);
        }

        /// <summary>
        /// Writes only groups whose command is not None, each as X_GROUP holding the group key in
        /// X_PK and the command's integer in X_TAG1. User keys and names are not carried in the XML
        /// form.
        /// </summary>
        private void AddUserGroups(ref XmlDocument doc, ref XmlNode commandNode) {

            XmlNode listNode = doc.CreateElement(X_LIST);
            if (UserGroups != null && UserGroups.Count > 0) {
                foreach (UserGroup_Object ug in UserGroups) {
                    if(ug.command != UserGroup_Command.None) {
                        XmlNode x_xx_group = doc.CreateElement(X_GROUP);

                        XmlNode x_xx_pk = doc.CreateElement(X_PK);
                        x_xx_pk.AppendChild(doc.CreateTextNode(ug.groupPk.ToString()));
                        x_xx_group.AppendChild(x_xx_pk);

                        XmlNode x_xx_tag1 = doc.CreateElement(X_TAG1);
                        x_xx_tag1.AppendChild(doc.CreateTextNode(((int)ug.command).ToString()));
                        x_xx_group.AppendChild(x_xx_tag1);
                        listNode.AppendChild(x_xx_group);
                    }
                }
            }

            commandNode.AppendChild(listNode);
        }

        /// <summary>
        /// Rebuilds Devices from the X_PK children of one list element. Entries that
        /// Convert.ToDecimal cannot parse are skipped without error, so the result may be shorter
        /// than the list in the XML.
        /// </summary>
        private void GetDevices(ref XElement listNode) {
            Devices = null;
            Devices = new List<decimal>();
            var allElements =
                from el in listNode.Elements(X_PK)
                select el;

            foreach (var el in allElements) {
                try {
                    decimal pk = Convert.ToDecimal(el.Value);
                    Devices.Add(pk);
                } catch { }
            }
        }

        /// <summary>
        /// Rebuilds groups from X_GROUP children, filling only groupPk and the command; the other
        /// UserGroup_Object members are not set from the XML.
        /// </summary>
        private void GetUserGroups(ref XElement listNode) {
            UserGroups = null;
            UserGroups = new List<UserGroup_Object>();
            var allElements =
                from el in listNode.Elements(X_GROUP)
                select el;

            foreach (var el in allElements) {
                UserGroup_Object newUG = new UserGroup_Object();
                newUG.groupPk = GetXmlValueDecimal(el, X_PK);
                newUG.command = (UserGroup_Command)GetXmlValueInt(el, X_TAG1);
                UserGroups.Add(newUG);
            }
        }

        /// <summary>
        /// Attaches the X_LIST element to the command node before filling it, so an empty or null
        /// lock list still produces the empty list element that keeps positions aligned.
        /// </summary>
        private void AddUserLocks(ref XmlDocument doc, ref XmlNode commandNode) {

            XmlNode x_xx_list = doc.CreateElement(X_LIST);
            commandNode.AppendChild(x_xx_list);

            if (UserLocks != null && UserLocks.Count > 0) {
                foreach (UserLock_Object ul in UserLocks) {
                    XmlNode x_xx_lock = doc.CreateElement(X_LOCK);
                    x_xx_list.AppendChild(x_xx_lock);

                    XmlNode x_xx_tag1 = doc.CreateElement(X_TAG1);
                    x_xx_tag1.AppendChild(doc.CreateTextNode(((int)ul.LockType).ToString()));
                    x_xx_lock.AppendChild(x_xx_tag1);

                    XmlNode x_xx_tag2 = doc.CreateElement(X_TAG2);
                    // The date is written with the current culture's default format; GetUserLocks
                    // reads it back with DateTime.Parse, which also uses the current culture.
                    x_xx_tag2.AppendChild(doc.CreateTextNode(ul.ExpirationDate.ToString()));
                    x_xx_lock.AppendChild(x_xx_tag2);

                    XmlNode x_xx_tag3 = doc.CreateElement(X_TAG3);
                    x_xx_tag3.AppendChild(doc.CreateTextNode(((int)ul.command).ToString()));
                    x_xx_lock.AppendChild(x_xx_tag3);
                }
            }
        }

        /// <summary>
        /// Rebuilds locks from X_LOCK children, reading X_TAG1 as the type, X_TAG2 as the date and
        /// X_TAG3 as the command. An unparseable date throws here, and that exception is caught by
        /// InitfromXmlInternal.
        /// </summary>
        private void GetUserLocks(ref XElement listNode) {
            UserLocks = null;
            UserLocks = new List<UserLock_Object>();
            var allElements =
                from el in listNode.Elements(X_LOCK)
                select el;

            foreach (var el in allElements) {
                UserLock_Object newUG = new UserLock_Object();
                newUG.LockType = (UserLockType)GetXmlValueInt(el, X_TAG1);
                newUG.ExpirationDate = DateTime.Parse(GetXmlValueString(el, X_TAG2));
                newUG.command = (UserLock_Command)GetXmlValueInt(el, X_TAG3);
                UserLocks.Add(newUG);
            }
        }

        /// <summary>
        /// Produces the XML form: command id and status first, then the scalar fields, then exactly
        /// three list elements in the fixed order devices, groups, locks. Any exception makes the
        /// method return null instead of a partial document.
        /// </summary>
        public override byte[] GetXml() {
            byte[] byteStream = null;

            //
            // A CapSure Doc looks like this...
            // <CapSureMsg>
            // <x_xx_cmdid>...</x_xx_cmdid>
            // ... Data elements
            // </CapSureMsg>

            //
            // Declare local variables
            //
            XmlDocument xmlDoc = null;          // Xml Document object
            XmlNode x_xx_command = null;        // Xml Command node

            try {
                // Creates the document and the command node that every following element is
                // appended under; all later steps depend on this running first.
                CreateInitialXml(ref xmlDoc, ref x_xx_command);

                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_PK, UserPk);
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_USERNAME, UserName);
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_PASSWORD, Password);
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_PACSUSERPROFILEPK, pacsUserProfilePk);
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_FULLNAME, FullName);
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_EMAIL, Email);
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_PHONE, Phone);
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_STREET1, Street1);
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_STREET2, Street2);
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_COUNTRY, Country);
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_CITY, City);
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_STATEPROV, Stateprov);
                AddXmlElementLevel2(ref xmlDoc, ref x_xx_command, X_ZIP, Zip);

                // This order must match the indexes InitfromXmlInternal uses: list 0 is devices,
                // list 1 is groups, list 2 is locks.
                AddDevices(ref xmlDoc, ref x_xx_command);
                AddUserGroups(ref xmlDoc, ref x_xx_command);
                AddUserLocks(ref xmlDoc, ref x_xx_command);

                byteStream = XmlDocument2ByteArray(xmlDoc);
            } catch {
                byteStream = null;
            }

            return byteStream;
        }

        /// <summary>
        /// Restores the fields from the parsed XML when the command id is UpdateUserReqCmd. For any
        /// other command, or if any read throws, the message is reset through the base Init with a
        /// Fail status.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd) {
            //
            // Initialize from XML from our Byte stream...
            //
            try {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.UpdateUserReqCmd) {
                    // The status travels as an integer and is cast straight back to the enum, so
                    // an unknown number yields an enum value with no named member instead of an
                    // error.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    UserPk = GetXmlValueDecimal(abstracts, X_PK);
                    UserName = GetXmlValueString(abstracts, X_USERNAME);
                    Password = GetXmlValueString(abstracts, X_PASSWORD);
                    pacsUserProfilePk = GetXmlValueDecimal(abstracts, X_PACSUSERPROFILEPK);
                    FullName = GetXmlValueString(abstracts, X_FULLNAME);
                    Email = GetXmlValueString(abstracts, X_EMAIL);
                    Phone = GetXmlValueString(abstracts, X_PHONE);
                    Street1 = GetXmlValueString(abstracts, X_STREET1);
                    Street2 = GetXmlValueString(abstracts, X_STREET2);
                    Country = GetXmlValueString(abstracts, X_COUNTRY);
                    City = GetXmlValueString(abstracts, X_CITY);
                    Stateprov = GetXmlValueString(abstracts, X_STATEPROV);
                    Zip = GetXmlValueString(abstracts, X_ZIP);

                    // The next three lists are devices, user groups, and then user locks
                    var allLists =
                        from el in abstracts.Elements(X_LIST)
                        select el;
                    XElement[] lists = allLists.ToArray();

                    // Lists are only read when exactly three X_LIST elements exist. For example, a
                    // document with two lists leaves Devices, UserGroups and UserLocks at their
                    // previous values.
                    if(lists != null && lists.Length == 3) {
                        GetDevices(ref lists[0]);
                        GetUserGroups(ref lists[1]);
                        GetUserLocks(ref lists[2]);
                    }
                } else {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            } catch {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
