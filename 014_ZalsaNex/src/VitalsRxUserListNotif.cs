/*
 * Carries a list of per-user vitals records as a remote command message and converts that list to
 * and from JSON, XML and a transport byte stream. A sender builds it with the constructor and one
 * of the Init overloads: the typed overload stores the caller's list, and the generic one copies
 * matching fields out of arbitrary objects. GetJSON and GetXml write each record's fields in a
 * fixed order, with dates as "MM/dd/yyyy HH:mm:ss". InitFromJSON and InitfromXmlInternal read the
 * same fields back into a fresh list. The base message class supplies the command id, the
 * endpoints, the XML helpers and the byte conversion.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class VitalsRxUserListNotif : BaseMessage<VitalsRxUserListNotif>
    {
        /// <summary>
        /// Every serializer reads this field. The constructor replaces the null with an empty list,
        /// but Init and the readers can assign another list, so the JSON and XML writers test for
        /// null before looping.
        /// </summary>
        public List<VitalsRx_UserRec> UserRecCol = null;

        public VitalsRxUserListNotif()
        {
            // InitfromXmlInternal compares the parsed command id against this same value and
            // parses the user list only when they match.
            CommandId = CapSureRemoteCmd.VitalsRxUserListNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Starting with an empty list lets a message with no users serialize as an empty array
            // or an empty list element.
            UserRecCol = new List<VitalsRx_UserRec>();
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, List<VitalsRx_UserRec> _userRecCol)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // The caller's list is stored by reference, so later changes the caller makes to it
            // appear in this message.
            UserRecCol = _userRecCol;
        }

        // same as above, but uses dynamic data structures - no compiler saftey
        public void Init<T>(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, List<T> _userRecCol)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // ConvertAll produces exactly one output entry per input entry, in the same order.
            UserRecCol = _userRecCol.ConvertAll(delegate(T o1)
            {
                try{
                    // Members are bound by name at run time, so any T with these member names and
                    // convertible types works. A missing member or a failed conversion throws, and
                    // the catch below handles it.
                    dynamic o2 = o1;
                    VitalsRx_UserRec r = new VitalsRx_UserRec();
                    r.userId = o2.userId;
                    r.name = o2.name;
                    r.gender = o2.gender;
                    r.dob = o2.dob;
                    r.pacemaker = o2.pacemaker;
                    r.SpO2Available = o2.SpO2Available;
                    r.TemperatureAvailable = o2.TemperatureAvailable;
                    r.NibpAvailable = o2.NibpAvailable;
                    r.VitalsAvailable = o2.VitalsAvailable;
                    r.SleepAvailable = o2.SleepAvailable;
                    return r;
                }
                catch
                {
                    // A record that fails to convert becomes a null entry in UserRecCol rather
                    // than stopping the conversion, so the list length still matches the input.
                    return null;
                }
            });
        }



        public override byte[] GetTransportByteStream()
        {
            // Delegates to the base class, which turns this whole instance into the bytes sent on
            // the transport.
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The JSON is built by string concatenation. With a null or empty list the result is
            // {"UserRecCol":[]}.
            string outStr = "{\"UserRecCol\":[";

            if (this.UserRecCol != null)
            {
                // Each record becomes one object. For example, userId 7, name Ann and gender 1
                // start as {"userId":7,"name":"Ann","gender":1,...}, with the booleans following
                // as true or false.
                for (int nn = 0; nn < this.UserRecCol.Count; nn++)
                {
                    // The indexed loop lets the check below compare nn with Count - 1. For three
                    // records, commas follow indices 0 and 1 only.
                    VitalsRx_UserRec userRec = this.UserRecCol[nn];

                    // The name is escaped so quotes and backslashes keep the JSON valid;
                    // booleans are lowered because bool.ToString()
                    // gives "True"/"False" and JSON needs true/false.
                    outStr += "{\"userId\":" + userRec.userId + ",\"name\":\"" + HttpUtility.JavaScriptStringEncode(userRec.name) +
                        "\",\"gender\":" + userRec.gender +
                        ",\"dob\":\"" + userRec.dob.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) +
                        "\",\"pacemaker\":" + userRec.pacemaker.ToString().ToLower() +
                        ",\"SpO2Available\":" + userRec.SpO2Available.ToString().ToLower() +
                        ",\"TemperatureAvailable\":" + userRec.TemperatureAvailable.ToString().ToLower() +
                        ",\"NibpAvailable\":" + userRec.NibpAvailable.ToString().ToLower() +
                        ",\"VitalsAvailable\":" + userRec.VitalsAvailable.ToString().ToLower() +
                        ",\"SleepAvailable\":" + userRec.SleepAvailable.ToString().ToLower() +
                        "}";
                    // don't add comma to last element
                    if (nn != this.UserRecCol.Count - 1)
                    {
                        outStr += ",";
                    }
                }
            }
            // Closes the array and the outer object, whether or not any records were written.
            outStr += "]}";

            return outStr;
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base class handles the common header fields first, and this method then reads
            // only the user list.
            base.InitFromJSON(json_o);

            // The parsed JSON object's members are looked up by name at run time, so a missing
            // member or a wrong type shows up as an exception inside the try.
            dynamic o = json_o;

            bool retValue = false;
            try
            {
                // A new list replaces the old one before parsing. If parsing fails partway, the
                // list keeps the records read so far and the method returns false.
                UserRecCol = new List<VitalsRx_UserRec>();
                // A null UserRecCol in the input leaves the list empty and still counts as
                // success.
                if (o.UserRecCol != null)
                {
                    foreach (var user_o in o.UserRecCol)
                    {
                        // The dob text must match the exact format GetJSON writes. Otherwise
                        // ParseExact throws a FormatException, the empty catch below absorbs it,
                        // and the method returns false.
                        UserRecCol.Add(new VitalsRx_UserRec
                        {
                            userId = user_o.userId,
                            name = user_o.name,
                            gender = user_o.gender,
                            dob = DateTime.ParseExact((string)user_o.dob, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                            pacemaker = user_o.pacemaker,
                            SpO2Available = user_o.SpO2Available,
                            TemperatureAvailable = user_o.TemperatureAvailable,
                            NibpAvailable = user_o.NibpAvailable,
                            VitalsAvailable = user_o.VitalsAvailable,
                            SleepAvailable = user_o.SleepAvailable
                        }
                        );
                    }
                }

                // Reached only after every record has been added without an exception.
                retValue = true;
            }
            catch (Exception)
            {
            }

            return retValue;

        }

        public override byte[] GetXml()
        {
            // A null result tells the caller that building the XML failed. Any exception in the
            // try leaves it null.
            byte[] retByteArray = null;
            XmlDocument xdoc = null;
            XmlNode rootNode = null;

            try
            {
                // Base helpers create the document and its root element and return both through
                // the ref parameters.
                CreateInitialXml(ref xdoc, ref rootNode);

                AddXmlElementLevel2(ref xdoc, ref rootNode, X_COMMAND_ID, CommandId2Str());

                // The list element is added even when there are no users, so a reader still finds
                // it.
                XmlNode listNode = xdoc.CreateElement(X_LIST);
                rootNode.AppendChild(listNode);
                if (UserRecCol != null)
                {
                    foreach (VitalsRx_UserRec userRec in UserRecCol)
                    {
                        // Each record becomes one user element whose children are appended in the
                        // same order the XML reader reads them.
                        XmlNode userNode = xdoc.CreateElement(X_USER);
                        listNode.AppendChild(userNode);
                        XmlNode identifierNode = xdoc.CreateElement(X_IDENTIFIER);
                        identifierNode.AppendChild(xdoc.CreateTextNode(userRec.userId.ToString()));
                        userNode.AppendChild(identifierNode);
                        XmlNode nameNode = xdoc.CreateElement(X_NAME);
                        nameNode.AppendChild(xdoc.CreateTextNode(userRec.name));
                        userNode.AppendChild(nameNode);
                        XmlNode genderNode = xdoc.CreateElement(X_GENDER);
                        genderNode.AppendChild(xdoc.CreateTextNode(userRec.gender.ToString()));
                        userNode.AppendChild(genderNode);
                        XmlNode dobNode = xdoc.CreateElement(X_DOB);
                        dobNode.AppendChild(xdoc.CreateTextNode(userRec.dob.ToString("MM/dd/yyyy HH:mm:ss")));
                        userNode.AppendChild(dobNode);
                        XmlNode pmNode = xdoc.CreateElement(X_PACEMAKER);
                        // bool.ToString writes "True" or "False" here, unlike the lowercase values
                        // in the JSON.
                        pmNode.AppendChild(xdoc.CreateTextNode(userRec.pacemaker.ToString()));
                        userNode.AppendChild(pmNode);
                        XmlNode spO2Node = xdoc.CreateElement(X_SPO2ENABLED);
                        spO2Node.AppendChild(xdoc.CreateTextNode(userRec.SpO2Available.ToString()));
                        userNode.AppendChild(spO2Node);
                        XmlNode tempNode = xdoc.CreateElement(X_TEMPENABLED);
                        tempNode.AppendChild(xdoc.CreateTextNode(userRec.TemperatureAvailable.ToString()));
                        userNode.AppendChild(tempNode);
                        XmlNode bpNode = xdoc.CreateElement(X_BPENABLED);
                        bpNode.AppendChild(xdoc.CreateTextNode(userRec.NibpAvailable.ToString()));
                        userNode.AppendChild(bpNode);
                        XmlNode vitalsAvailableNode = xdoc.CreateElement(X_VITALSAVAILABLE);
                        vitalsAvailableNode.AppendChild(xdoc.CreateTextNode(userRec.VitalsAvailable.ToString()));
                        userNode.AppendChild(vitalsAvailableNode);
                        XmlNode sleepAvailableNode = xdoc.CreateElement(X_SLEEPAVAILABLE);
                        sleepAvailableNode.AppendChild(xdoc.CreateTextNode(userRec.SleepAvailable.ToString()));
                        userNode.AppendChild(sleepAvailableNode);
                    }
                }
                // Byte conversion is the last step, so a failure while building any node skips it
                // and the method returns null.
                retByteArray = XmlDocument2ByteArray(xdoc);
            }
            catch
            {
                retByteArray = null;
            }

            return retByteArray;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The command id is taken from the parsed header before the type check, so a
                // mismatch still records which command arrived.
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.VitalsRxUserListNotifCmd)
                {
                    UserRecCol = new List<VitalsRx_UserRec>();

                    List<XElement> xvitalUserlist = abstracts.Elements(X_LIST).ToList();

                    // Only the first list element is read, and any further list elements are
                    // ignored.
                    if (xvitalUserlist.Count >= 1)
                    {
                        foreach (XElement xUserRec in xvitalUserlist[0].Elements(X_USER))
                        {
                            VitalsRx_UserRec userRec = new VitalsRx_UserRec();
                            userRec.userId = GetXmlValueInt(xUserRec, X_IDENTIFIER);
                            userRec.name = GetXmlValueString(xUserRec, X_NAME);
                            userRec.gender = GetXmlValueInt(xUserRec, X_GENDER);
                            // A missing date or one in a different pattern throws here, and the
                            // catch below marks the whole message as failed.
                            userRec.dob = DateTime.ParseExact(GetXmlValueString(xUserRec, X_DOB), "MM/dd/yyyy HH:mm:ss", null);
                            userRec.pacemaker = GetXmlValueBool(xUserRec, X_PACEMAKER);
                            userRec.SpO2Available = GetXmlValueBool(xUserRec, X_SPO2ENABLED);
                            userRec.TemperatureAvailable = GetXmlValueBool(xUserRec, X_TEMPENABLED);
                            userRec.NibpAvailable = GetXmlValueBool(xUserRec, X_BPENABLED);
                            userRec.VitalsAvailable = GetXmlValueBool(xUserRec, X_VITALSAVAILABLE);
                            userRec.SleepAvailable = GetXmlValueBool(xUserRec, X_SLEEPAVAILABLE);

                            UserRecCol.Add(userRec);
                        }

                    }

                }
                else
                {
                    // A different command id means the XML belongs to another message type. The
                    // message is marked Fail with unknown endpoints, and the user list is left
                    // unchanged.
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any parse error gives the same Fail state, and records added before the error
                // stay in UserRecCol.
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }

        }


    }

}
