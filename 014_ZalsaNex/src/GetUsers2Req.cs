/*
 * Carries a request naming an institution, a group (name and GroupPk) and a list of device icons,
 * and converts it to and from JSON, XML and a transport byte stream. The constructor sets empty or
 * -1 defaults and Init fills every field at once. GetJSON and InitFromJSON form one round trip,
 * and GetXml with InitfromXmlInternal form another. Both write icon enums as integers and read
 * them back by casting. The XML readers replace devIconCol with a new list rather than appending.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace ZalsaNex
{
    [Serializable]
    public class GetUsers2Req : BaseMessage<GetUsers2Req>
    {
        public List<DeviceIcon_Struct> devIconCol;

        public string InstitutionName;

        public string GroupName;

        public decimal GroupPk;

        /// <summary>
        /// The defaults mean an uninitialised request serialises as empty names, GroupPk -1 and an
        /// empty icon list instead of nulls.
        /// </summary>
        public GetUsers2Req()
        {
            CommandId = CapSureRemoteCmd.GetUsers2ReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            devIconCol = new List<DeviceIcon_Struct>();

            InstitutionName = "";
            GroupName = "";
            GroupPk = -1;

        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            List<DeviceIcon_Struct> devicons, string institutionName, string groupName, decimal groupPk = -1)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Stores the caller's list reference, not a copy, so later changes to that list appear
            // in this message. A null list is written as an empty array by GetJSON, but makes
            // AddDeviceIcons throw, and GetXml then returns null.
            devIconCol = devicons;

            InstitutionName = institutionName;
            GroupName = groupName;
            GroupPk = groupPk;
            // Resets the status, so a reused message does not carry a stale result into GetXml.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }


        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }

        public string GetJSON()
        {
            // Built by concatenation, with string values escaped for JSON. GroupPk uses the
            // current culture's decimal format, so a comma separator breaks it.
            string json = "{"
                                                                + "\"" + "InstName" + "\":\"" + HttpUtility.JavaScriptStringEncode(InstitutionName) + "\","
                                                                + "\"" + "GroupName" + "\":\"" + HttpUtility.JavaScriptStringEncode(GroupName) + "\","
                                                                + "\"" + "GroupPk" + "\":" + GroupPk + ","
                                                                + "\"" + "DeviceIcons" + "\":" + "[";
            // With no icons the output ends as "DeviceIcons":[]}, which InitFromJSON reads back as
            // an empty list.
            if (devIconCol != null && devIconCol.Count > 0)
            {
                for (int i = 0; i < devIconCol.Count; i++)
                {
                    DeviceIcon_Struct devIcon = devIconCol[i];
                    // Enums are written as their integer values so InitFromJSON can cast them
                    // straight back.
                    int command = (int)(devIcon.command);
                    int type = (int)(devIcon.type);
                    string json1 = "{"
                                               + "\"" + "command" + "\":" + command + ","
                                               + "\"" + "Pk" + "\":" + "\"" + HttpUtility.JavaScriptStringEncode(devIcon.Pk) + "\"" + ","
                                               + "\"" + "type" + "\":" + type + ","
                                               + "\"" + "Version" + "\":" + devIcon.Version
                                               + "}";
                    json += json1;
                    // Commas go only between entries, so two icons give [{...},{...}] with no
                    // trailing comma.
                    if (i != devIconCol.Count - 1)
                    {
                        json += ",";
                    }
                }
            }

            json += "]}";
            return json;
            
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base class reads its shared fields first, and its result is ignored here.
            base.InitFromJSON(json_o);


            bool flag = false;
            // Any failed member lookup or cast lands in the empty catch, so the method returns
            // false. Fields assigned before the failure keep their new values.
            try
            {
                InstitutionName = (string)((dynamic)json_o).InstName;
                GroupName = (string)((dynamic)json_o).GroupName;
                GroupPk = (decimal)((dynamic)json_o).GroupPk;

                // The list is replaced before reading, so a failure partway through leaves only
                // the icons read so far.
                devIconCol = new List<DeviceIcon_Struct>();
                // A null DeviceIcons value yields an empty list rather than a failure.
                if ( (((dynamic)json_o).DeviceIcons != null) )
                {
                    foreach (var icon in (((dynamic)json_o).DeviceIcons))
                    {
                        DeviceIcon_Struct devIcon = new DeviceIcon_Struct();
                        devIcon.command = (DeviceIcon_Com)(icon.command);
                        devIcon.Pk = (string)(icon.Pk);
                        devIcon.type = (DeviceIcon_Type)(icon.type);
                        devIcon.Version = (int)(icon.Version);
                        devIconCol.Add(devIcon);
                    }
                }

                flag = true;
            }

            catch (Exception)
            {
            }
            return flag;
        }


        /// <summary>
        /// Writes one list element holding one device element per icon. Each device element has
        /// four child tags in a fixed order: command, Pk, type and Version, with enums as integer
        /// text. GetDeviceIcons reads back the same tags.
        /// </summary>
        private void AddDeviceIcons(ref System.Xml.XmlDocument doc, ref System.Xml.XmlNode commandNode)
        {
            System.Xml.XmlNode list = doc.CreateElement(X_LIST);
            foreach(DeviceIcon_Struct devIcon in devIconCol)
            {
                System.Xml.XmlNode device = doc.CreateElement(X_DEVICE);

                System.Xml.XmlNode cmd = doc.CreateElement(X_TAG1);
                cmd.AppendChild(doc.CreateTextNode(((int)devIcon.command).ToString()));
                device.AppendChild(cmd);

                System.Xml.XmlNode pk = doc.CreateElement(X_TAG2);
                pk.AppendChild(doc.CreateTextNode(devIcon.Pk));
                device.AppendChild(pk);

                System.Xml.XmlNode t = doc.CreateElement(X_TAG3);
                t.AppendChild(doc.CreateTextNode(((int)devIcon.type).ToString()));
                device.AppendChild(t);

                System.Xml.XmlNode ver = doc.CreateElement(X_TAG4);
                ver.AppendChild(doc.CreateTextNode( devIcon.Version.ToString()));
                device.AppendChild(ver);

                list.AppendChild(device);
            }

            commandNode.AppendChild(list);
        }

        /// <summary>
        /// If the list element is missing, Element returns null and the Elements call throws.
        /// InitfromXmlInternal catches that and marks the message Fail.
        /// </summary>
        private void GetDeviceIcons(ref XElement abstracts)
        {
            
            devIconCol = null;
            devIconCol = new List<DeviceIcon_Struct>();

            IEnumerable<XElement> devices = abstracts.Element(X_LIST).Elements(X_DEVICE);
            foreach (XElement el in devices)
            {
                DeviceIcon_Struct devIcon = new DeviceIcon_Struct();
                
                // Each field is read by tag name, so child order within a device element does not
                // matter when reading.
                devIcon.command = (DeviceIcon_Com)GetXmlValueInt(el, X_TAG1);
                devIcon.Pk = GetXmlValueString(el, X_TAG2);
                devIcon.type = (DeviceIcon_Type)GetXmlValueInt(el, X_TAG3);
                devIcon.Version = GetXmlValueInt(el, X_TAG4);
                devIconCol.Add(devIcon);
            }
        }


        /// <summary>
        /// Writes command id, status, institution name, group name, GroupPk and then the icon list.
        /// Any exception on the way returns null rather than a partly built document.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] result = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref doc, ref commandNode);
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_INSTITUTION_NAME, InstitutionName);
                AddXmlElementLevel2(ref doc, ref commandNode, X_GROUPNAME, GroupName);
                AddXmlElementLevel2(ref doc, ref commandNode, X_GROUPPK, GroupPk);
                AddDeviceIcons(ref doc, ref commandNode);

                result = XmlDocument2ByteArray(doc);
            }
            catch
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// The body is parsed only when the supplied command is GetUsers2ReqCmd. Any other command,
        /// or any exception while reading, resets the message through the three-argument Init with
        /// a Fail status.
        /// </summary>
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetUsers2ReqCmd)
                {
                    // The status is stored as an integer and cast back to the enum without a range
                    // check.
                    int tmp = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)tmp;
                    InstitutionName = GetXmlValueString(abstracts, X_INSTITUTION_NAME);
                    GroupName = GetXmlValueString(abstracts, X_GROUPNAME);
                    GroupPk = GetXmlValueDecimal(abstracts, X_GROUPPK);
                    GetDeviceIcons(ref abstracts);
                    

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
