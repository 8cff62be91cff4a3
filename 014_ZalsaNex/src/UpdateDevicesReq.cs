/*
 * Turns a device-update notification into JSON or XML and reads it back from either form.
 * deviceCol and typeCol are parallel lists: entry i of typeCol is the update type for device i,
 * and every writer and reader keeps that pairing by position. GetJSON and InitFromJSON cover the
 * JSON form. GetXml builds the XML form through AddDevices. InitfromXmlInternal reads it back
 * through GetDevices. Icons travel as Base64 text in both forms.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;


namespace ZalsaNex
{
    // Dashboard sends this message to devices that are subscribed for notifications
    // on updates, for example a paricular device has been added
    // or when a  device name was updated.
    [Serializable()]
    public class UpdateDevicesReq : BaseMessage<UpdateDevicesReq>
    {
        /// <summary>
        /// Devices carried by the message, in the same order as typeCol.
        /// </summary>
        public List<Device_Struct> deviceCol;
        /// <summary>
        /// Update type per device, matched to deviceCol by index.
        /// </summary>
        public List<UpdateType> typeCol;
        /// <summary>
        /// Both lists start empty, so serializing a fresh instance yields an empty device list
        /// rather than failing on null.
        /// </summary>
        public UpdateDevicesReq()
        {
            CommandId = DraneRenRemoteCmd.UpdateDevicesReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            deviceCol = new List<Device_Struct>();
            typeCol = new List<UpdateType>();
        }

        /// <summary>
        /// The caller's lists are stored by reference, not copied, so later changes the caller
        /// makes to them show up in this message.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
               List<Device_Struct> devices, List<UpdateType> types)
        {
            // This is a Request typ message
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            deviceCol = devices;
            typeCol = types;
        }

        public override Byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Builds the JSON by string concatenation. For one device with pk 5, Version 2, name "A",
        /// a type whose integer value is 1 and no icons, the result is
        /// {"Devices":[{"UpdateType":1,"pk":5,"Version":2,"name":"A","icon_normal":"","icon_gray":""}]}.
        /// </summary>
        public String GetJSON()
        {
            String res = "{\"Devices\":[";

            // A null or empty device list still produces valid JSON, {"Devices":[]}.
            if (deviceCol != null && deviceCol.Count > 0)
            {
                for (int i = 0; i < deviceCol.Count; i++)
                {
                    Device_Struct dm = deviceCol[i];

                    string resIcon = dm.icon_normal != null ? System.Convert.ToBase64String(dm.icon_normal) : "";
                    string resIconGray = dm.icon_gray != null ? System.Convert.ToBase64String(dm.icon_gray) : "";

                    // typeCol[i] is paired with deviceCol[i] by position. typeCol must be at least
                    // as long as deviceCol, or the indexer throws. The name is escaped as a JSON
                    // string before it is inserted.
                    string resEntry = "{\"UpdateType\":" + ((int) typeCol[i]) + ",\"pk\":" + dm.pk + ",\"Version\":" + dm.Version +
                        ",\"name\":" + '"' + HttpUtility.JavaScriptStringEncode(dm.name) + '"' + ",\"icon_normal\":" + '"' + resIcon + '"' +
                        ",\"icon_gray\":" + '"' + resIconGray + '"' + "}";

                    res = res + resEntry;

                    // A comma is added after every entry except the last, so the array has no
                    // trailing comma.
                    if (i != deviceCol.Count - 1)
                    {
                        res = res + ",";
                    }
                }
            }

            res = res + "]}";
            return res;
        }

        /// <summary>
        /// Replaces both lists with the contents of json_o. It returns false if any field is
        /// missing or fails to convert, because the exception is caught here.
        /// </summary>
        public override Boolean InitFromJSON(dynamic json_o)
        {
            
            base.InitFromJSON((object)json_o);

            Boolean res = false;

            try
            {
                dynamic json_o1 = json_o;

                // The lists are reset before parsing, so a failure partway leaves only the devices
                // read before the bad entry.
                deviceCol = new List<Device_Struct>();
                typeCol = new List<UpdateType>();

                if (json_o1.Devices != null)
                {

                    foreach (var UpdateDevice in json_o1.Devices)
                    {
                        // The type is added before the device is built, so if a later field
                        // throws, typeCol holds one more entry than deviceCol.
                        typeCol.Add((UpdateType)UpdateDevice.UpdateType);

                        Device_Struct ds = new Device_Struct();
                        ds.pk = (decimal)UpdateDevice.pk;
                        ds.Version = (int)UpdateDevice.Version;
                        ds.name = (string)UpdateDevice.name;
                        // An empty icon string, as GetJSON writes for a null icon, decodes to an
                        // empty array rather than null. A null string throws and makes the method
                        // return false.
                        ds.icon_normal = System.Convert.FromBase64String((string)UpdateDevice.icon_normal);
                        ds.icon_gray = System.Convert.FromBase64String((string)UpdateDevice.icon_gray);
                        deviceCol.Add(ds);
                    }
                }
                // Also reached when Devices is absent, which gives two empty lists and a true
                // result.
                res = true;
            }
            catch (Exception)
            {
            }
            return res;
        }
        
        /// <summary>
        /// Writes one device element per entry, holding reason, key, name and two bytes elements.
        /// The normal icon is always written first and the gray icon second, which is the order
        /// GetDevices relies on.
        /// </summary>
        private void AddDevices(ref XmlDocument doc, ref XmlNode commandNode)
        {
            if (deviceCol != null && deviceCol.Count > 0)
            {
                for (int i = 0; i < deviceCol.Count; i++)
                {
                    XmlNode deviceNode = doc.CreateElement(X_DEVICE);
                    
                    // The reason is the integer value of typeCol[i], so typeCol must be at least
                    // as long as deviceCol.
                    XmlNode reasonNode = doc.CreateElement(X_REASON);
                    reasonNode.AppendChild(doc.CreateTextNode(((int)typeCol[i]).ToString()));
                    deviceNode.AppendChild(reasonNode);

                    XmlNode userIdNode = doc.CreateElement(X_USERGUID);
                    userIdNode.AppendChild(doc.CreateTextNode(deviceCol[i].pk.ToString()));
                    deviceNode.AppendChild(userIdNode);

                    XmlNode deviceNameNode = doc.CreateElement(X_DEVICENAME);
                    deviceNameNode.AppendChild(doc.CreateTextNode(deviceCol[i].name));
                    deviceNode.AppendChild(deviceNameNode);

                    // Convert.ToBase64String throws on a null array. The catch still writes an
                    // empty bytes element, so both icon slots are always present.
                    try
                    {
                        String prnt = Convert.ToBase64String(deviceCol[i].icon_normal);
                        XmlNode bytsNode = doc.CreateElement(X_BYTES);
                        bytsNode.AppendChild(doc.CreateTextNode(prnt));
                        deviceNode.AppendChild(bytsNode);
                    }
                    catch
                    {
                        XmlNode bytsNode = doc.CreateElement(X_BYTES);
                        bytsNode.AppendChild(doc.CreateTextNode(""));
                        deviceNode.AppendChild(bytsNode);
                    }

                    try
                    {
                        String prnt = Convert.ToBase64String(deviceCol[i].icon_gray);
                        XmlNode bytsNode = doc.CreateElement(X_BYTES);
                        bytsNode.AppendChild(doc.CreateTextNode(prnt));
                        deviceNode.AppendChild(bytsNode);
                    }
                    catch
                    {
                        XmlNode bytsNode = doc.CreateElement(X_BYTES);
                        bytsNode.AppendChild(doc.CreateTextNode(""));
                        deviceNode.AppendChild(bytsNode);
                    }

                    commandNode.AppendChild(deviceNode);
                }
            }

        
        }
        /// <summary>
        /// Rebuilds deviceCol from the device children of abstracts and appends one type per device
        /// to typeCol, which is not cleared here. The Version field is not part of the XML form, so
        /// it keeps the Device_Struct default.
        /// </summary>
        private void GetDevices(XElement abstracts)
        {
            deviceCol = null;
            deviceCol = new List<Device_Struct>();

            foreach(XElement el in
            abstracts
            .Elements(X_DEVICE)
            .Select(x => x )) {

                Device_Struct ds = new Device_Struct();

                // The reason element holds the integer value written by AddDevices.
                int val = GetXmlValueInt(el, X_REASON);
                typeCol.Add((UpdateType)val);

                String val2 = GetXmlValueString(el, X_USERGUID);
                ds.pk = String2Decimal(val2);

                String val3 = GetXmlValueString(el, X_DEVICENAME);
                ds.name = val3;

                IEnumerable<XElement> bytesCol =
                el
                .Elements(X_BYTES)
                .Select(x => x);
                // Bytes elements are matched by position: index 0 is the normal icon, index 1 is
                // the gray icon, and any further ones are ignored.
                Int32 i = 0;
                foreach (XElement el2 in bytesCol)
                {
                    if (i == 0)
                    {
                        String val4 = el2.Value;
                        // An empty element, written for a null icon, maps back to null, so null
                        // icons survive an XML round trip.
                        if(val4.CompareTo("") != 0)
                        {
                            byte[] val5 = System.Convert.FromBase64String(val4);
                            ds.icon_normal = val5;
                        }
                        else
                        {
                            ds.icon_normal = null;
                        }
                    }
                    else if (i == 1)
                    {
                        String val4 = el2.Value;
                        if (val4.CompareTo("") != 0)
                        {
                            byte[] val5 = System.Convert.FromBase64String(val4);
                            ds.icon_gray = val5;
                        }
                        else
                        {
                            ds.icon_gray = null;
                        }
                    }
                    i++;
                }

                deviceCol.Add(ds);
    
            }
        }

        /// <summary>
        /// Returns null instead of throwing if any step fails.
        /// </summary>
        public override byte[] GetXml()
        {
            Byte[] res = null;

            XmlDocument document = null;
            XmlNode commandNode = null;

            try
            {
                // Must run first, because it creates the document and the command node that every
                // later call appends to.
                CreateInitialXml(ref document, ref commandNode);
                AddXmlElementLevel2(ref document, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref document, ref commandNode, X_STATUS, StatusResultId2Str());
                AddDevices(ref document, ref commandNode);

                res = XmlDocument2ByteArray(document);
            }
            catch
            {
                res = null;
            }

            return res;
        }

        /// <summary>
        /// Only the update-devices command is parsed. Any other command id, or any exception while
        /// reading, marks the message with a Fail status.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.UpdateDevicesReqCmd)
                {
                    // The status is read as its stored integer and cast back to the result enum.
                    int val = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)val;
                    GetDevices(abstracts);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }

        }
    }
}
