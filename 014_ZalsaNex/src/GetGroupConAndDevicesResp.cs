/*
 * Answers a group and device request with four collections: institution names, the group names
 * under each institution, device icon entries, and plain device names. GetXml writes the header
 * and then exactly three List elements in a fixed order: institutions with their groups, then
 * device icons, then device names. InitfromXmlInternal takes the List elements under the command
 * node by position and fills the collections only when there are exactly three. The order of the
 * three Add calls and of the three Get calls must therefore stay the same. A command mismatch or
 * any unhandled error leaves the message in a failed state.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

#endregion

namespace ZalsaNex
{
    [Serializable]
    public class GetGroupConAndDevicesResp : BaseMessage<GetGroupConAndDevicesResp>
    {
        public List<string> Institutions;
        /// <summary>
        /// Parallel to Institutions: Groups[i] holds the group names for Institutions[i].
        /// </summary>
        public List<List<string>> Groups;

        public List<DeviceIcon_Struct> deviceIconCol;

        public List<string> Devices;
           

        /// <summary>
        /// All collections start empty, so a parsed message whose XML lacks the three lists still
        /// exposes non-null collections.
        /// </summary>
        public GetGroupConAndDevicesResp()

        {
            CommandId = CapSureRemoteCmd.GetGroupConAndDevicesRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;            
            
            Institutions = new List<string>();
            Groups = new List<List<string>>();

            deviceIconCol = new List<DeviceIcon_Struct>();

            Devices = new List<string>();
        }


        /// <summary>
        /// Stores the caller's list references as given. Any of them may be null, since each Add
        /// method skips a null collection and still writes its empty List element.
        /// </summary>
        public void Init(
            ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, 
            CapSureRemoteCmdResult statusResultId, 
            List<string> instCol, 
            List<List<string>> groupCol,
            List<DeviceIcon_Struct> deviceicons,
            List<string> devices)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;

            Institutions = instCol;
            Groups = groupCol;

            deviceIconCol = deviceicons;

            Devices = devices;
        }


        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Appends the List element before the null check, so the reader's three-list count still
        /// holds when there are no institutions. Each institution becomes one X_TAG1 element
        /// holding its name followed by one GroupName child per group. For example, institutions A
        /// and B with groups [g1, g2] and [] give two elements: the first has three children, the
        /// second only its name.
        /// </summary>
        private void AddListGroup(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode listNode = doc.CreateElement(X_LIST);
            commandNode.AppendChild(listNode);

            if (Institutions != null && Institutions.Count > 0 && Groups != null)
            {
                int iLcv = 0;

                foreach (string ic in Institutions)
                {
                    XmlNode conNode = doc.CreateElement(X_TAG1);
                    listNode.AppendChild(conNode);

                    XmlNode icNode = doc.CreateElement(X_INSTNAME);
                    icNode.AppendChild(doc.CreateTextNode(ic));
                    conNode.AppendChild(icNode);

                    // Indexes Groups by the institution's position, so Groups needs at least as
                    // many entries as Institutions; a shorter list throws, and GetXml then returns
                    // null.
                    foreach (string gc in Groups[iLcv])
                    {
                        XmlNode gcNode = doc.CreateElement(X_GROUPNAME);
                        gcNode.AppendChild(doc.CreateTextNode(gc));
                        conNode.AppendChild(gcNode);
                    }

                    ++iLcv;
                }
            }
        }

        /// <summary>
        /// Rebuilds both parallel lists from the X_TAG1 children in document order. It adds one
        /// group list per institution element, so the index iLcv lines up with the institution just
        /// added.
        /// </summary>
        private void GetListGroup(ref XElement listNode)
        {
            Institutions = null;
            Institutions = new List<string>();

            Groups = null;
            Groups = new List<List<string>>();

            IEnumerable<XElement> result = from el in listNode.Elements(X_TAG1) select el;
            int iLcv = 0;

            foreach (XElement el in result)
            {
                // Errors inside one entry are swallowed so that later entries are still read, and
                // iLcv advances either way.
                try
                {
                    string ic = GetXmlValueString(el, X_INSTNAME);
                    Institutions.Add(ic);

                    IEnumerable<XElement> matches2 = from el2 in el.Elements(X_GROUPNAME) select el2;
                    Groups.Add(new List<string>());

                    foreach (XElement el2 in matches2)
                    {
                        // Group names are taken from the raw element value, not through
                        // GetXmlValueString.
                        string gc = el2.Value;
                        Groups[iLcv].Add(gc);
                    }
                }
                catch
                {

                }

                ++iLcv;
            }
        }

        /// <summary>
        /// Each device becomes one Device element holding its name, key, type, version, icon bytes
        /// and command code. Here X_TAG1 to X_TAG4 mean key, type, version and command, which
        /// differs from the numbering in the request message.
        /// </summary>
        private void AddDeviceIcons(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode listNode = doc.CreateElement(X_LIST);
            commandNode.AppendChild(listNode);

            if (deviceIconCol != null && deviceIconCol.Count > 0)
            {
                foreach (DeviceIcon_Struct deviceIcon in deviceIconCol)
                {
                    XmlNode devNode = doc.CreateElement(X_DEVICE);

                    XmlNode DevNameNode = doc.CreateElement(X_DEVICENAME);
                    DevNameNode.AppendChild(doc.CreateTextNode(deviceIcon.DeviceName));
                    devNode.AppendChild(DevNameNode);

                    XmlNode PKNode = doc.CreateElement(X_TAG1);
                    PKNode.AppendChild(doc.CreateTextNode(deviceIcon.Pk));
                    devNode.AppendChild(PKNode);
                    
                    XmlNode TypeNode = doc.CreateElement(X_TAG2);
                    TypeNode.AppendChild(doc.CreateTextNode(((int)deviceIcon.type).ToString()));
                    devNode.AppendChild(TypeNode);
                    
                    XmlNode VersionNode = doc.CreateElement(X_TAG3);
                    VersionNode.AppendChild(doc.CreateTextNode((deviceIcon.Version).ToString()));
                    devNode.AppendChild(VersionNode);

                    XmlNode BytesNode = doc.CreateElement(X_BYTES);

                    // Icon bytes travel as Base64 text. A null Icon makes Convert.ToBase64String
                    // throw; the error is swallowed and the Bytes element is left empty.
                    try
                    {
                        string byteArrayStr = Convert.ToBase64String(deviceIcon.Icon);
                        BytesNode.AppendChild(doc.CreateTextNode(byteArrayStr));
                    }
                    catch
                    {
                    }

                    devNode.AppendChild(BytesNode);

                    XmlNode Command = doc.CreateElement(X_TAG4);
                    Command.AppendChild(doc.CreateTextNode(((int)deviceIcon.command).ToString()));
                    devNode.AppendChild(Command);

                    listNode.AppendChild(devNode);
                }
            }
        }

        private void GetDeviceIcons(ref XElement listNode)
        {
            deviceIconCol = null;
            deviceIconCol = new List<DeviceIcon_Struct>();

            foreach (XElement item in from el in listNode.Elements(X_DEVICE) select el)
            {
                DeviceIcon_Struct deviceIcon = new DeviceIcon_Struct();

                deviceIcon.DeviceName = GetXmlValueString(item, X_DEVICENAME);
                deviceIcon.Pk = GetXmlValueString(item, X_TAG1);
                deviceIcon.type = (DeviceIcon_Type)GetXmlValueInt(item, X_TAG2);
                deviceIcon.Version = GetXmlValueInt(item, X_TAG3);
                string byteArrayStr = GetXmlValueString(item, X_BYTES);

                // Text that is not valid Base64 gives a null Icon instead of failing the whole
                // entry.
                try
                {
                    deviceIcon.Icon = Convert.FromBase64String(byteArrayStr);
                }
                catch
                {
                    deviceIcon.Icon = null;
                }

                deviceIcon.command = (DeviceIcon_Com)GetXmlValueInt(item, X_TAG4);

                deviceIconCol.Add(deviceIcon);
            }
        }

        /// <summary>
        /// Writes each name as a DeviceName child directly under the list, with no wrapper element
        /// per device.
        /// </summary>
        private void AddDevices(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode listNode = doc.CreateElement(X_LIST);
            commandNode.AppendChild(listNode);

            if (Devices != null && Devices.Count > 0)
            {
                foreach (string item in Devices)
                {
                    XmlNode DevNameNode = doc.CreateElement(X_DEVICENAME);
                    DevNameNode.AppendChild(doc.CreateTextNode(item));
                    listNode.AppendChild(DevNameNode);
                }
            }
        }

        private void GetDevices(ref XElement listNode)
        {
            Devices = null;
            Devices = new List<string>();


            foreach (XElement item in from el in listNode.Elements(X_DEVICENAME) select el)
            {
                Devices.Add(item.Value);
            }
        }

        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlCmdNode = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlCmdNode);
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_STATUS, StatusResultId2Str());

                AddListGroup(ref xmlDoc, ref xmlCmdNode);
                AddDeviceIcons(ref xmlDoc, ref xmlCmdNode);
                AddDevices(ref xmlDoc, ref xmlCmdNode);

                bytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                bytes = null;
            }

            return bytes;
        }


        protected override void InitfromXmlInternal(
            XElement abstracts, 
            CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetGroupConAndDevicesRespCmd)
                {
                    var callAnalyticRespInt = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)callAnalyticRespInt;
                    
                    var list = from el in abstracts.Elements(X_LIST) select el;
                    XElement[] vlan = list.ToArray();

                    // Elements returns only the direct List children of the command node, in
                    // document order. Any count other than three silently skips all three reads
                    // and keeps the collections as they were, while the parsed status stays.
                    if (vlan.Length == 3)
                    {
                        // Position decides meaning: the first list holds institutions and groups,
                        // the second device icons and the third device names, matching the order
                        // of the Add calls in GetXml.
                        GetListGroup(ref vlan[0]);
                        GetDeviceIcons(ref vlan[1]);
                        GetDevices(ref vlan[2]);
                    }
                }
                else
                {
                    Init(
                        ApplicationEndpoint.Unknown, 
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(
                    ApplicationEndpoint.Unknown, 
                    ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
