/*
 * Request message carrying a list of DeviceIcon_Struct entries, each with a command code, a Pk
 * string, a type code and a version. The constructor and Init set the header fields and the list;
 * GetJSON and GetXml serialize that list, while InitFromJSON and InitfromXmlInternal rebuild it
 * from parsed input. Enum fields travel as integers in both formats, and each writer must use the
 * same names or tags as its reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetAllDevicesReq : BaseMessage<GetAllDevicesReq>
    {
        public List<DeviceIcon_Struct> devIconCol;
        public GetAllDevicesReq()
        {
            CommandId = DraneRenRemoteCmd.GetAllDevicesReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Starting with an empty list lets GetJSON and GetXml run before Init is called.
            devIconCol = new List<DeviceIcon_Struct>();
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, List<DeviceIcon_Struct> deviceicons)
        {
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Stores the caller's list reference, not a copy, so later edits by the caller change
            // what gets serialized.
            devIconCol = deviceicons;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public string GetJSON()
        {
            // Builds the text by hand; for one entry with command 1, Pk "a", type 2 and Version 3
            // the result is {"DeviceIcons":[{"command":1,"Pk":"a","type":2,"Version":3}]}, and a
            // null or empty list gives {"DeviceIcons":[]}.
            string strz = "{\"DeviceIcons\":[";
            if ((devIconCol != null) && (devIconCol.Count > 0))
            {
                for (int i = 0; i < devIconCol.Count; i++)
                {
                    DeviceIcon_Struct item = devIconCol[i];
                    int command = (int)item.command;
                    int type = (int)item.type;
                    string str = "{\"command\":" + command + ",\"Pk\":\"" + item.Pk + "\",\"type\":" + type + ",\"Version\":" + item.Version + "}";
                    strz += str;
                    if (i != (devIconCol.Count - 1))
                    {
                        strz += ",";
                    }
                }
            }
            strz += "]}";
            return strz;
        }
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool flag = false;
            try
            {
                dynamic json = json_o;
                // Replaces the list before reading, so entries from an earlier parse never mix
                // with the new ones.
                this.devIconCol = new List<DeviceIcon_Struct>();
                if (json.DeviceIcons != null)
                {
                    foreach (var deviceIcon in json.DeviceIcons)
                    {
                        DeviceIcon_Struct classStr = new DeviceIcon_Struct();
                        classStr.command = (DeviceIcon_Com)deviceIcon.command;
                        classStr.Pk = (string)deviceIcon.Pk;
                        classStr.type = (DeviceIcon_Type)deviceIcon.type;
                        classStr.Version = (int)deviceIcon.Version;
                        this.devIconCol.Add(classStr);
                    }
                }
                // A missing DeviceIcons member still counts as success with an empty list; any
                // failed member lookup or cast jumps to the catch and returns false, possibly
                // leaving a partly filled list.
                flag = true;
            }
            catch (Exception) { }
            return flag;
        }
        private void AddDeviceIcons(ref XmlDocument doc, ref XmlNode commandNode)
        {
            // Writes one list element holding a device element per entry; an empty list still
            // yields an empty list element, and a null list throws in the loop, which GetXml turns
            // into a null result.
            XmlElement newElem = doc.CreateElement(X_LIST);
            foreach (DeviceIcon_Struct deviceicon in devIconCol)
            {
                XmlElement devEl = doc.CreateElement(X_DEVICE);

                XmlElement t1 = doc.CreateElement(X_TAG1);
                XmlText xmlText1 = doc.CreateTextNode("" + (int)deviceicon.command + "");
                t1.AppendChild(xmlText1);
                devEl.AppendChild(t1);

                XmlElement t2 = doc.CreateElement(X_TAG2);
                XmlText xmlText2 = doc.CreateTextNode(deviceicon.Pk);
                t2.AppendChild(xmlText2);
                devEl.AppendChild(t2);

                XmlElement t3 = doc.CreateElement(X_TAG3);
                XmlText xmlText3 = doc.CreateTextNode("" + (int)deviceicon.type + "");
                t3.AppendChild(xmlText3);
                devEl.AppendChild(t3);

                XmlElement t4 = doc.CreateElement(X_TAG4);
                XmlText xmlText4 = doc.CreateTextNode("" + (int)deviceicon.Version + "");
                t4.AppendChild(xmlText4);
                devEl.AppendChild(t4);

                newElem.AppendChild(devEl);
            }

            commandNode.AppendChild(newElem);
        }
        private void GetDeviceIcons(ref XElement abstracts)
        {
            devIconCol = null;
            devIconCol = new List<DeviceIcon_Struct>();
            // If the list element is absent, Element returns null and this line throws;
            // InitfromXmlInternal catches that and marks the message failed.
            var devIcons = from el in abstracts.Element(X_LIST).Elements(X_DEVICE)
                           select el;
            foreach (XElement item in devIcons)
            {
                DeviceIcon_Struct m = new DeviceIcon_Struct();

                // Tag order and meaning here must match AddDeviceIcons: first tag command, second
                // Pk, third type, fourth Version.
                m.command = (DeviceIcon_Com)GetXmlValueInt(item, X_TAG1);

                m.Pk = GetXmlValueString(item, X_TAG2);
                m.type = (DeviceIcon_Type)GetXmlValueInt(item, X_TAG3);
                m.Version = GetXmlValueInt(item, X_TAG4);
                devIconCol.Add(m);
            }
        }
        #region "Xml support"
        public override byte[] GetXml()
        {
            byte[] buf = null;
            XmlDocument doc = null;
            XmlNode commandObject = null;

            try
            {
                CreateInitialXml(ref doc, ref commandObject);
                AddXmlElementLevel2(ref doc, ref commandObject, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandObject, X_STATUS, StatusResultId2Str());
                AddDeviceIcons(ref doc, ref commandObject);

                buf = XmlDocument2ByteArray(doc);
            }
            catch
            {
                buf = null;
            }

            return (buf);
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.GetAllDevicesReqCmd)
                {
                    int intv = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)intv;
                    GetDeviceIcons(ref abstracts);
                }
                else
                {
                    // Only a GetAllDevicesReqCmd body is read; any other command, like any
                    // exception while parsing, resets the message with a Fail status.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
        #endregion
    }
}
