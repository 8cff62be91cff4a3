/*
 * Describes a group's users: a group key plus a list of users, each with a name, key, online
 * status and named devices. It moves them as a transport byte stream or an XML packet. GetXml
 * writes command id, status and group key, then AddUsers appends a LIST with one USER element per
 * entry. InitfromXmlInternal reads the same fields back and, when a LIST is present, passes it to
 * GetUsers, which rebuilds the list. Device names and states are written as separate repeated tags
 * and matched up again by position, so both sides must keep the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;


namespace ZalsaNex
{
    [Serializable]
    public class GetUsersResp : BaseMessage<GetUsersResp>
    {
        public decimal GroupPk;
        public List<UserStatus> _UserStatusCol;

        public GetUsersResp()
        {
            CommandId = CapSureRemoteCmd.GetUsersRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            GroupPk = 0;
            _UserStatusCol = new List<UserStatus>();
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, decimal groupPk, List<UserStatus> userStatusCol)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            GroupPk = groupPk;
            // The caller's list reference is stored as is, so later changes the caller makes to
            // that list show up in this message.
            _UserStatusCol = userStatusCol;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        private void AddUsers(ref XmlDocument doc, ref XmlNode commandNode)
        {
            //-- <LIST> with type User (XMLUSER) ---
            XmlNode listEl = doc.CreateElement(X_LIST);
            // A null or empty collection still produces an empty LIST element, because the append
            // of listEl comes after this check.
            if (_UserStatusCol != null && _UserStatusCol.Count > 0)
            {
                foreach (var us in _UserStatusCol)
                {
                    //-- <USER> with username, userpk, tag1 (online status), tag2 (devices count name), tag3 (devices count state) ---
                    XmlNode xUserEl = doc.CreateElement(X_USER);

                    //<USERNAME>
                    var xUserNameEl = doc.CreateElement(X_USERNAME);
                    xUserNameEl.AppendChild(doc.CreateTextNode(us.UserName));
                    xUserEl.AppendChild(xUserNameEl);

                    //<USERPK>
                    var xUserPkEl = doc.CreateElement(X_USERPK);
                    xUserPkEl.AppendChild(doc.CreateTextNode(us.UserPk.ToString()));
                    xUserEl.AppendChild(xUserPkEl);

                    //<TAG1> online status
                    var xUserTag1El = doc.CreateElement(X_TAG1);
                    // Online status is written as its integer value and cast back to OnlineStatus
                    // on reading.
                    xUserTag1El.AppendChild(doc.CreateTextNode(((int)us.status).ToString()));
                    xUserEl.AppendChild(xUserTag1El);

                    // Names and states alternate, one pair per device: devices A (on) and B (off)
                    // give TAG2 A, TAG3 True, TAG2 B, TAG3 False. A user with no devices gets
                    // neither tag.
                    foreach(var dev in us.Devices)
                    {
                        //<TAG2> device names
                        var xUserTag2El = doc.CreateElement(X_TAG2);
                        xUserTag2El.AppendChild(doc.CreateTextNode(dev.DeviceName));
                        xUserEl.AppendChild(xUserTag2El);

                        //<TAG3> device status (at connected it was found)
                        var xUserTag3El = doc.CreateElement(X_TAG3);
                        // For a boolean state this is the text True or False, which GetUsers turns
                        // back with Convert.ToBoolean.
                        xUserTag3El.AppendChild(doc.CreateTextNode(dev.DeviceState.ToString()));
                        xUserEl.AppendChild(xUserTag3El);
                    }

                    listEl.AppendChild(xUserEl);
                }
            }

            commandNode.AppendChild(listEl);
        }

        private void GetUsers(ref XElement listNode)
        {
            // Every call starts from a new list, so users from an earlier parse are not kept.
            _UserStatusCol = null;
            _UserStatusCol = new List<UserStatus>();

            // Only direct USER children of LIST are read, in document order.
            var enumerableList = from el in listNode.Elements(X_USER)
                                 select el;
            foreach (XElement userEl in enumerableList)
            {
                UserStatus us = new UserStatus();

                us.UserName = GetXmlValueString(userEl, X_USERNAME);
                us.UserPk = GetXmlValueDecimal(userEl, X_USERPK);
                us.status = (OnlineStatus)GetXmlValueInt(userEl, X_TAG1);

                us.Devices = new List<DeviceItem>();
                var enumerableListDevNames = from el in userEl.Elements(X_TAG2)
                                             select el;
                foreach (XElement devEl in enumerableListDevNames)
                {
                    // Each device first gets the state false; the real state is filled in below
                    // only if the TAG3 count matches.
                    us.Devices.Add( new DeviceItem(devEl.Value, false) );
                }
                var enumerableListDevStates = from el in userEl.Elements(X_TAG3)
                                              select el;
                var devStates = enumerableListDevStates.ToList();

                // Names and states are collected in two separate passes and paired by index. With
                // two TAG2 elements but one TAG3, no state is applied and both devices keep false.
                if (devStates.Count == us.Devices.Count)
                {
                    int iDevIdx = 0;
                    foreach(var ds in devStates)
                    {
                        // Convert.ToBoolean accepts True or False in any letter case; other text
                        // throws a FormatException that leaves GetUsers and is handled by the
                        // caller's catch.
                        us.Devices[iDevIdx].DeviceState = Convert.ToBoolean(ds.Value);
                        iDevIdx++;
                    }
                }
                _UserStatusCol.Add(us);
            }
        }

        public override byte[] GetXml()
        {
            byte[] xmlPacket = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);

                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref doc, ref rootNode, X_PK, GroupPk.ToString());

                AddUsers(ref doc, ref rootNode);

                xmlPacket = XmlDocument2ByteArray(doc);
            }
            catch
            {
                xmlPacket = null;
            }

            return xmlPacket;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetUsersRespCmd)
                {
                    int tmpInt = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)tmpInt;

                    GroupPk = GetXmlValueDecimal(abstracts, X_PK);

                    XElement listNode = abstracts.Element(X_LIST);
                    // Without a LIST element, _UserStatusCol keeps whatever it held before, such
                    // as the constructor's empty list.
                    if (listNode != null)
                    {
                        GetUsers(ref listNode);
                    }
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // This also catches exceptions thrown inside GetUsers, such as a bad device state,
                // so one malformed user makes the whole message fall back to Fail.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }

}
