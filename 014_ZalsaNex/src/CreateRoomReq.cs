/*
 * Builds and reads a room creation request that carries a list of email addresses and a start time
 * string. It has two encodings. GetJSON and InitFromJSON use URI-escaped strings. GetXml and
 * InitfromXmlInternal write the start time as one element and each email as a child of a single
 * list element, with AddEmails and GetEmails handling that list. Init stores the caller's list
 * itself, not a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class CreateRoomReq : BaseMessage<CreateRoomReq>
    {
       
        /// <summary>
        /// Not null after construction, but Init can replace it with any list, including null,
        /// which both encoders treat as empty.
        /// </summary>
        public List<string> emailCol = null;
        public string startTime = null;

        public CreateRoomReq()
            : base()
        {
            CommandId = CapSureRemoteCmd.CreateRoomReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            emailCol = new List<string>();
            startTime = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, List<string> emails, string stime)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // The reference is kept, so later changes the caller makes to that list appear in this
            // message.
            emailCol = emails;
            startTime = stime;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        
        public string GetJSON()
        {
            // Builds JSON by hand, passing each email and the start time through
            // Uri.EscapeDataString so quotes and spaces cannot break the string: emails "a b" and
            // "c" give {"Emails":["a%20b","c"],"StartTime":...}.
            string str = "{\"Emails\":[";

            if (emailCol != null)
            {
                for (int i=0; i<emailCol.Count; i++)
                {
                    str += "\"" + Uri.EscapeDataString(emailCol[i]) + "\"";
                    // The comma goes after every item except the last, and an empty or null list
                    // gives "Emails":[].
                    if (i < (emailCol.Count - 1))
                    {
                        str += ",";
                    }
                }
            }
            str += "],";

            // Uri.EscapeDataString throws on null, so startTime must be non-null here.
            str += "\"StartTime\":\"" + Uri.EscapeDataString(startTime) + "\"";
            str += "}";

            return str;
        }

        public override bool InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);
            bool ret = false;

            try
            {
                dynamic json = json_o;

                // The list is replaced before StartTime is read. If Emails or StartTime is missing
                // or of the wrong type, the method returns false, and the fields changed before
                // the failure keep their new values.
                emailCol = new List<string>();
                foreach (string em in (string[])json.Emails.ToObject<string[]>())
                {
                    emailCol.Add(Uri.UnescapeDataString(em));
                }

                startTime = Uri.UnescapeDataString((string)json.StartTime);
                
                ret = true;
            }
            catch (Exception ex)
            {
                
            }
            return ret;
        }

        private void AddEmails(ref XmlDocument doc, ref XmlNode commandNode)
        {
            // The list element is appended even with no emails, so the XML always holds one list
            // element for the reader to find.
            XmlNode emailsListNode = doc.CreateElement(X_LIST);
            if (emailCol!=null && emailCol.Count>0)
            {
                foreach (string em in emailCol)
                {
                    XmlNode emNode = doc.CreateElement(X_EMAIL);
                    emNode.AppendChild(doc.CreateTextNode(em));
                    emailsListNode.AppendChild(emNode);
                }
            }
            commandNode.AppendChild(emailsListNode);
        }

        private void GetEmails(ref XElement listNode)
        {
            // Drops any previous list and reads only direct X_EMAIL children of the list element,
            // in document order.
            emailCol = null;
            emailCol = new List<string>();

            var emails = from el in listNode.Elements(X_EMAIL)
                              select el;

            foreach (var xm in emails)
            {
                string em = xm.Value;
                emailCol.Add(em);
            }
        }

        public override byte[] GetXml()
        {
            byte[] retBytes = null;
            XmlDocument dom =  null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref dom, ref commandNode);
                AddXmlElementLevel2(ref dom, ref commandNode, X_COMMAND_ID, this.CommandId2Str());
                AddXmlElementLevel2(ref dom, ref commandNode, X_STATUS, this.StatusResultId2Str());
                AddXmlElementLevel2(ref dom, ref commandNode, X_START, startTime);

                AddEmails(ref dom, ref commandNode);

                retBytes = XmlDocument2ByteArray(dom);
            }
            catch
            {
                retBytes = null;
            }
            return retBytes;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd; // get real command id
                if (this.CommandId == CapSureRemoteCmd.CreateRoomReqCmd)
                {
                    int statusIntValue = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)statusIntValue;

                    startTime = GetXmlValueString(abstracts, X_START);

                    var items = from el in abstracts.Elements(X_LIST)
                                select el;

                    var itemsArr = items.ToArray();
                    // Emails are read only when exactly one list element exists; with none or
                    // several, emailCol keeps its previous contents.
                    if (itemsArr != null && itemsArr.Length == 1)
                    {
                        GetEmails(ref itemsArr[0]);
                    }

                }
                else
                {
                    // This three-argument call resolves to the base Init, not the four-argument
                    // Init above, and marks the message failed with Unknown endpoints.
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
