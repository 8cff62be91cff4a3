/*
 * Builds the notification sent when a user's state changes. It carries names, keys, online status,
 * avatar details, conference and call data, several flags and a list of devices, each with an
 * on/off state. Init sets every field and marks the result Success. GetXml writes each field as a
 * child element, with the device list nested under X_LIST. InitfromXmlInternal reads them back in
 * the same shape. Three nullable fields are written only when set and become null when their
 * element is absent, so null survives a round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class UserUpdate2Notif : BaseMessage<UserUpdate2Notif>
    {
        /// <summary>
        /// Starts at -1 in the constructor, while the other keys start at 0.
        /// </summary>
        public decimal InstPk;
        public decimal GroupPk;
        public string old_UserName;
        public string UserName;
        public decimal UserPk;
        public OnlineStatus userStatus;
        /// <summary>
        /// Init stores the caller's list itself, not a copy, so later changes to that list show up
        /// in the message. GetDevices replaces it with a new list on parse.
        /// </summary>
        public List<DeviceItem> devices;
        public UpdateNotifType NotifType;
        public decimal pacsUserProfilePk;
        public string address;
        public int avatarVersion;
        public string avatarFileName;
        /// <summary>
        /// Written only when it has a value. A missing X_CONFERENCEID element parses back to null.
        /// </summary>
        public int? conferenceId;
        public bool isParticipant;
        public bool timedOut;
        public bool isAnonymous;
        public bool broadcastThisNotif;
        public bool useClientSessionData;
        public bool broadcastToAdmins;

        /// <summary>
        /// Optional like conferenceId. It is written under X_GROUPSUBSCRIPTIONPK only when
        /// non-null.
        /// </summary>
        public decimal? GroupSubsciptionPk;
        /// <summary>
        /// Optional. It is written under the X_CALLERUSERID element name only when non-null.
        /// </summary>
        public decimal? pendingCallerPk;
        public bool isAudioOnly;

        /// <summary>
        /// devices starts as an empty list rather than null, so a freshly built message serializes
        /// an empty device list.
        /// </summary>
        public UserUpdate2Notif()
            : base()
        {
            this.CommandId = CapSureRemoteCmd.UserUpdate2NotifCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this.InstPk = -1;
            this.GroupPk = 0;
            this.old_UserName = "";
            this.UserName = "";
            this.UserPk = 0;
            this.userStatus = OnlineStatus.Offline;
            this.devices = new List<DeviceItem>();
            this.NotifType = UpdateNotifType.None;
            this.pacsUserProfilePk = 0;
            this.address = "";
            this.avatarVersion = -1;
            this.avatarFileName = "";
            this.conferenceId = null;
            this.isParticipant = false;
            this.timedOut = false;
            this.isAnonymous = false;
            this.broadcastThisNotif = false;
            this.useClientSessionData = false;
            this.broadcastToAdmins = false;
            this.GroupSubsciptionPk = null;
            this.pendingCallerPk = null;
            this.isAudioOnly = false;
        }

        /// <summary>
        /// Takes every field positionally. userPk comes after ipAddress rather than beside the
        /// other keys, so check argument order when calling.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal instpk, decimal groupPk, string old_name, string new_name, OnlineStatus status, List<DeviceItem> deviceitems, UpdateNotifType notiftype, decimal profilePk,
            String ipAddress, decimal userPk, int aVersion, string aFileName, int? confId, bool _isParticipant, bool _timedOut, bool _isAnonymous, bool _broadcastThisNotif, bool _useClientSessionData, bool _broadcastToAdmins,
            decimal? _groupSubsciptionPk, decimal? _pendingCallerPk, bool _isAudioOnly)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.InstPk = instpk;
            this.GroupPk = groupPk;
            this.old_UserName = old_name;
            this.UserName = new_name;
            this.UserPk = userPk;
            this.userStatus = status;
            this.devices = deviceitems;
            this.NotifType = notiftype;
            this.pacsUserProfilePk = profilePk;
            this.address = ipAddress;
            this.avatarVersion = aVersion;
            this.avatarFileName = aFileName;
            this.conferenceId = confId;
            this.isParticipant = _isParticipant;
            this.timedOut = _timedOut;
            this.isAnonymous = _isAnonymous;
            this.broadcastThisNotif = _broadcastThisNotif;
            this.useClientSessionData = _useClientSessionData;
            this.broadcastToAdmins = _broadcastToAdmins;
            this.GroupSubsciptionPk = _groupSubsciptionPk;
            this.pendingCallerPk = _pendingCallerPk;
            this.isAudioOnly = _isAudioOnly;
            this.StatusResultId = CapSureRemoteCmdResult.Success; // This notif cmd can not fail.
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Appends one list element to the command node. For each device it adds a name element and
        /// then a state element, so two devices give name, state, name, state. The list element is
        /// appended even when devices is null or empty.
        /// </summary>
        private void AddDevices(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode rnode = doc.CreateElement(X_LIST);
            if (this.devices != null && this.devices.Count > 0)
            {
                foreach (DeviceItem item in devices)
                {
                    XmlNode item_tag1 = doc.CreateElement(X_TAG1);
                    item_tag1.AppendChild(doc.CreateTextNode(item.DeviceName));
                    rnode.AppendChild(item_tag1);

                    XmlNode item_tag2 = doc.CreateElement(X_TAG2);
                    // bool.ToString gives True or False, which Convert.ToBoolean in GetDevices
                    // parses back.
                    item_tag2.AppendChild(doc.CreateTextNode(item.DeviceState.ToString()));
                    rnode.AppendChild(item_tag2);
                }
            }
            commandNode.AppendChild(rnode);
        }

        /// <summary>
        /// Rebuilds devices from scratch. It first adds every name with state false, then applies
        /// the states to the names by position.
        /// </summary>
        private void GetDevices(ref XElement listNode)
        {
            this.devices = null;
            this.devices = new List<DeviceItem>();
            // A missing list element leaves devices as an empty list, not null.
            if (listNode != null)
            {
                // Only direct children of the list element are read. That keeps device names apart
                // from the top-level X_TAG1 that holds the old user name.
                var tag1items = from el in listNode.Elements(X_TAG1) select el;
                foreach (var item in tag1items)
                {
                    devices.Add(new DeviceItem(item.Value, false));
                }

                var tag2items = from el in listNode.Elements(X_TAG2) select el;
                // States are applied only when their count equals the number of names. With three
                // names and two states, all three devices keep false.
                if (tag2items.ToList<XElement>().Count == devices.Count)
                {
                    int idx = 0;
                    foreach (var item in tag2items)
                    {
                        // Text that Convert.ToBoolean can't read as true or false throws, and the
                        // catch in InitfromXmlInternal then applies the fallback Init.
                        devices[idx].DeviceState = System.Convert.ToBoolean(item.Value);
                        idx++;
                    }
                }
            }
        }

        public override byte[] GetXml()
        {
            byte[] bArrayXml = null;
            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                // Each value is added as a child of the root, in the order below. The device list
                // goes last.
                base.CreateInitialXml(ref doc, ref root);
                base.AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, base.CommandId2Str());
                base.AddXmlElementLevel2(ref doc, ref root, X_STATUS, base.StatusResultId2Str());
                base.AddXmlElementLevel2(ref doc, ref root, X_INSTPK, this.InstPk.ToString());
                base.AddXmlElementLevel2(ref doc, ref root, X_PK, this.GroupPk.ToString());
                // At this level, X_TAG1 and X_TAG2 carry the old and new user names. The same tag
                // names inside the list element carry device names and states.
                base.AddXmlElementLevel2(ref doc, ref root, X_TAG1, this.old_UserName);
                base.AddXmlElementLevel2(ref doc, ref root, X_TAG2, this.UserName);
                // Both enums are written as their integer text and cast back from GetXmlValueInt
                // when parsed.
                base.AddXmlElementLevel2(ref doc, ref root, X_TAG3, ((int)this.userStatus).ToString());
                base.AddXmlElementLevel2(ref doc, ref root, X_TAG4, ((int)this.NotifType).ToString());
                base.AddXmlElementLevel2(ref doc, ref root, X_PACSUSERPROFILEPK, this.pacsUserProfilePk);
                base.AddXmlElementLevel2(ref doc, ref root, X_IPADDRESS, this.address);
                base.AddXmlElementLevel2(ref doc, ref root, X_USERPK, this.UserPk);
                base.AddXmlElementLevel2(ref doc, ref root, X_AVATARVERSION, this.avatarVersion);
                base.AddXmlElementLevel2(ref doc, ref root, X_AVATARFILENAME, this.avatarFileName);
                // Leaving the element out encodes null. The reader maps an absent X_CONFERENCEID
                // back to null.
                if (this.conferenceId != null)
                {
                    base.AddXmlElementLevel2(ref doc, ref root, X_CONFERENCEID, this.conferenceId.Value);
                }
                base.AddXmlElementLevel2(ref doc, ref root, X_ISPARTICIPANT, this.isParticipant);
                base.AddXmlElementLevel2(ref doc, ref root, X_TIMEDOUT, this.timedOut);
                base.AddXmlElementLevel2(ref doc, ref root, X_ISANONYMOUS, this.isAnonymous);
                base.AddXmlElementLevel2(ref doc, ref root, X_BROADCAST, this.broadcastThisNotif);
                base.AddXmlElementLevel2(ref doc, ref root, X_USECLIENTSESSIONDATA, this.useClientSessionData);
                base.AddXmlElementLevel2(ref doc, ref root, X_BROADCASTTOADMINS, this.broadcastToAdmins);
                // Same rule as conferenceId: the element is written only when a value is present.
                if (this.GroupSubsciptionPk != null)
                {
                    base.AddXmlElementLevel2(ref doc, ref root, X_GROUPSUBSCRIPTIONPK, this.GroupSubsciptionPk.Value);
                }
                if (this.pendingCallerPk != null)
                {
                    base.AddXmlElementLevel2(ref doc, ref root, X_CALLERUSERID, this.pendingCallerPk.Value);
                }
                base.AddXmlElementLevel2(ref doc, ref root, X_AUDIOONLY, this.isAudioOnly);
                // Adds the device list under root after all scalar fields.
                AddDevices(ref doc, ref root);

                bArrayXml = base.XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any exception while building gives null rather than a partial document.
                bArrayXml = null;
            }
            return bArrayXml;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId takes cmd before the check, so the branch below compares against the
                // incoming command.
                this.CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.UserUpdate2NotifCmd)
                {
                    Int32 resultNr = this.GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = ((CapSureRemoteCmdResult)resultNr);

                    // Each scalar is read with the base helper that matches the type it was
                    // written as, so both sides must agree on element names and order of meaning.
                    this.InstPk = GetXmlValueDecimal(abstracts, X_INSTPK);
                    this.GroupPk = GetXmlValueDecimal(abstracts, X_PK);
                    this.old_UserName = base.GetXmlValueString(abstracts, X_TAG1);
                    this.UserName = base.GetXmlValueString(abstracts, X_TAG2);
                    this.userStatus = (OnlineStatus)(base.GetXmlValueInt(abstracts, X_TAG3));
                    this.NotifType = (UpdateNotifType)base.GetXmlValueInt(abstracts, X_TAG4);
                    this.pacsUserProfilePk = base.GetXmlValueDecimal(abstracts, X_PACSUSERPROFILEPK);
                    this.address = base.GetXmlValueString(abstracts, X_IPADDRESS);
                    this.UserPk = GetXmlValueDecimal(abstracts, X_USERPK);
                    this.avatarVersion = GetXmlValueInt(abstracts, X_AVATARVERSION);
                    this.avatarFileName = GetXmlValueString(abstracts, X_AVATARFILENAME);
                    // The nullable values are read with Element and Parse rather than the base
                    // helpers. A present but non-numeric value throws into the catch below, while
                    // an absent one gives null.
                    var item = abstracts.Element(X_CONFERENCEID);
                    if (item != null)
                    {
                        // int.Parse also throws when the text is outside the int range, so a value
                        // like 3000000000 ends in the catch as well.
                        this.conferenceId = int.Parse(item.Value);
                    }
                    else
                    {
                        this.conferenceId = null;
                    }
                    this.isParticipant = base.GetXmlValueBool(abstracts, X_ISPARTICIPANT);
                    this.timedOut = base.GetXmlValueBool(abstracts, X_TIMEDOUT);
                    this.isAnonymous = base.GetXmlValueBool(abstracts, X_ISANONYMOUS);
                    this.broadcastThisNotif = base.GetXmlValueBool(abstracts, X_BROADCAST);
                    this.useClientSessionData = base.GetXmlValueBool(abstracts, X_USECLIENTSESSIONDATA);
                    this.broadcastToAdmins = base.GetXmlValueBool(abstracts, X_BROADCASTTOADMINS);
                    var item2 = abstracts.Element(X_GROUPSUBSCRIPTIONPK);
                    if (item2 != null)
                    {
                        this.GroupSubsciptionPk = decimal.Parse(item2.Value);
                    }
                    else
                    {
                        this.GroupSubsciptionPk = null;
                    }
                    var item3 = abstracts.Element(X_CALLERUSERID);
                    if (item3 != null)
                    {
                        this.pendingCallerPk = decimal.Parse(item3.Value);
                    }
                    else
                    {
                        this.pendingCallerPk = null;
                    }
                    this.isAudioOnly = base.GetXmlValueBool(abstracts, X_AUDIOONLY);
                    // Element returns null when X_LIST is absent, and GetDevices then leaves an
                    // empty list.
                    var xe = abstracts.Element(X_LIST);
                    GetDevices(ref xe);
                }
                else
                {
                    // Set default values
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Set default values
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }

    /// <summary>
    /// Holds one device's name and on/off state, ordered by name so that a list of them can be
    /// sorted alphabetically.
    /// </summary>
    public class DeviceItem : IComparable<DeviceItem>
    {
        public string DeviceName { get; set; }
        public bool DeviceState { get; set; }

        public DeviceItem(string name, bool state)
        {
            this.DeviceName = name;
            this.DeviceState = state;
        }

        public int CompareTo(DeviceItem obj)
        {
            // Uses string.CompareTo, so a non-null name compares greater than a null one. A null
            // name on this item, or a null obj, throws instead.
            return this.DeviceName.CompareTo(obj.DeviceName);
        }
    }
}
