/*
 * Carries a request made of a decimal user key and a list of device icon entries, each holding a
 * command, a Pk string, a type and a Version. The message can be written as a hand-built JSON
 * string, as an XML document, or as a transport byte stream through the base class. It can be read
 * back from a dynamic JSON object or from XML elements. The XML writer and reader agree only
 * through the shared element names X_LIST, X_DEVICE and X_TAG1 to X_TAG4.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetUserAttrReq : BaseMessage<GetUserAttrReq>
    {
        public List<DeviceIcon_Struct> devIconCol;
        public decimal userPk;

        public GetUserAttrReq()
        {
            CommandId = DraneRenRemoteCmd.GetUserAttrReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            devIconCol = new List<DeviceIcon_Struct>();
            // userPk stays at -1 until Init or one of the parsers assigns it.
            userPk = Decimal.MinusOne;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, List<DeviceIcon_Struct> deviceicons, decimal userpk)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
            // The caller's list is stored by reference, so later changes the caller makes to it
            // show up in this message.
            devIconCol = deviceicons;
            userPk = userpk;
        }
   
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // For example, userPk 5 and one icon with command 1, Pk "a", type 2 and Version 3 give
            // {"UserPk":5,"DeviceIcons":[{"command":1,"Pk":"a","type":2,"Version":3}]}.
            string theString = $"{{\"UserPk\":{userPk},\"DeviceIcons\":[";
            if(devIconCol != null && devIconCol.Count > 0)
            {
                for(int i = 0; i < devIconCol.Count; i++)
                {
                    DeviceIcon_Struct foo = devIconCol[i];

                    var command = (int)foo.command;
                    var type = (int)foo.type;
                    string strTemp = $"{{\"command\":{command},\"Pk\":\"{foo.Pk}\",\"type\":{type},\"Version\":{foo.Version}}}";
                    theString += strTemp;
                    // A comma goes only between entries, so a null or empty list still yields a
                    // valid "DeviceIcons":[].
                    if (i != devIconCol.Count - 1)
                        theString += ",";
                }
            }
            theString += "]}";
            return theString;
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base fields are read first, and then the fields of this message.
            base.InitFromJSON(json_o);
            bool bReturn = false;
            try
            {
                dynamic deserialise = json_o;
                // Any exception, such as a missing UserPk, is swallowed and makes the method
                // return false, but userPk may already have been overwritten by then.
                userPk = (decimal)deserialise.UserPk;

                // Resetting the list first means a null DeviceIcons leaves an empty list rather
                // than the old entries.
                devIconCol = new List<DeviceIcon_Struct>();
                if (deserialise.DeviceIcons != null)
                    devIconCol = (List<DeviceIcon_Struct>)deserialise.DeviceIcons.ToObject<List<DeviceIcon_Struct>>();

                bReturn = true;
            }
            catch (Exception)
            {
            }
            return bReturn;
        }

        /// <summary>
        /// Every icon becomes an X_DEVICE element whose four children hold command and type as
        /// integers, then Pk and Version. The X_LIST element is appended even when there are no
        /// icons.
        /// </summary>
        private void AddDeviceIcons(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode icons = doc.CreateElement(X_LIST);
            foreach(DeviceIcon_Struct foo in devIconCol)
            {
                XmlNode device = doc.CreateElement(X_DEVICE);
                XmlNode commandID = doc.CreateElement(X_TAG1);
                commandID.AppendChild(doc.CreateTextNode($"{(int)foo.command}"));
                device.AppendChild(commandID);

                XmlNode pk = doc.CreateElement(X_TAG2);
                pk.AppendChild(doc.CreateTextNode(foo.Pk));
                device.AppendChild(pk);

                XmlNode deviceType = doc.CreateElement(X_TAG3);
                deviceType.AppendChild(doc.CreateTextNode($"{(int)foo.type}"));
                device.AppendChild(deviceType);

                XmlNode version = doc.CreateElement(X_TAG4);
                version.AppendChild(doc.CreateTextNode($"{foo.Version}"));
                device.AppendChild(version);

                icons.AppendChild(device);
            }
            commandNode.AppendChild(icons);
        }

        private void GetDeviceIcons(ref XElement abstracts)
        {
            // The list is replaced rather than appended to, so icons from an earlier parse do not
            // carry over.
            devIconCol = null; devIconCol = new List<DeviceIcon_Struct>();
            // A missing X_LIST element throws here, and InitfromXmlInternal turns that exception
            // into a failed message.
            var list = from el in abstracts.Element(X_LIST).Elements(X_DEVICE)
                          select el;
            foreach (var loan in list)
            {
                var temp = new DeviceIcon_Struct();
                temp.command = (DeviceIcon_Com)GetXmlValueInt(loan, X_TAG1);
                temp.Pk = GetXmlValueString(loan, X_TAG2);
                temp.type = (DeviceIcon_Type)GetXmlValueInt(loan, X_TAG3);
                temp.Version = GetXmlValueInt(loan, X_TAG4);
                devIconCol.Add(temp);
            }
        }

        public override byte[] GetXml()
        {
            byte[] bReturn = null;
            XmlDocument commandDocument = null;
            XmlNode commandNode = null;
            try
            {
                // Any exception while building the document makes GetXml return null instead of a
                // partial byte array.
                CreateInitialXml(ref commandDocument, ref commandNode);
                AddXmlElementLevel2(ref commandDocument, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref commandDocument, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref commandDocument, ref commandNode, X_PK, userPk);
                AddDeviceIcons(ref commandDocument, ref commandNode);

                bReturn = XmlDocument2ByteArray(commandDocument);
            }
            catch
            {
                bReturn = null;
            }
            return bReturn;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd) //reading serialized XML into usable
        {
            try
            {
                CommandId = cmd;
                // Fields are parsed only for this command id. Any other id, or any exception
                // during parsing, resets the message through the three-argument Init with a Fail
                // result.
                if (CommandId == DraneRenRemoteCmd.GetUserAttrReqCmd)
                {
                    int temp = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)temp;
                    userPk = GetXmlValueDecimal(abstracts, X_PK);

                    GetDeviceIcons(ref abstracts);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch (Exception)
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
