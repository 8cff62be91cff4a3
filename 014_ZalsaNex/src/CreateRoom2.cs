/*
 * Two message classes carry a room-creation request and its reply between application endpoints.
 * The request holds a list of email addresses and start and end time strings; the reply holds a
 * status result, a conference id, a join id and a url. Each class can be turned into a transport
 * byte stream, hand-built JSON or XML, and rebuilt from JSON through InitFromJSON or from XML
 * through InitfromXmlInternal. The XML readers fall back to Unknown endpoints and a Fail status
 * when the command id does not match or reading throws, while the JSON readers return false on any
 * error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    //
    // Create Room Request Command Class
    //
    [Serializable]
    public class CreateRoom2Req : BaseMessage<CreateRoom2Req>
    {
        /// <summary>
        /// Starts as an empty list; Init stores the caller's list reference itself, so later
        /// changes the caller makes to that list show up in this message. GetJSON and AddEmails
        /// both accept a null list and write an empty list for it.
        /// </summary>
        public List<string> emailCol;
        public string startTime;
        public string endTime;

        #region Constructor and Init
        public CreateRoom2Req() : base()
        {
            CommandId             = CapSureRemoteCmd.CreateRoom2ReqCmd;    //  command id
            SourceEndpoint        = ApplicationEndpoint.Unknown;  //default
            DestinationEndpoint   = ApplicationEndpoint.Unknown;  //default

            // member variable
            emailCol       = new List<string>();
            // Times are carried as plain text and are not parsed or checked anywhere in this
            // class.
            startTime     = "";
            endTime       = "";
        }

        /// <summary>
        /// Leaves StatusResultId untouched, so a request keeps whatever status the base constructor
        /// set.
        /// </summary>
        public void Init(  ApplicationEndpoint sourceEndpoint,
                                 ApplicationEndpoint destinationEndpoint,
                                 List<string> emails, string stime, string etime)
        {
            this.SourceEndpoint       = sourceEndpoint;
            this.DestinationEndpoint  = destinationEndpoint;
            this.emailCol               = emails;
            this.startTime            = stime;
            this.endTime              = etime;

        }
        #endregion

        #region Standard internal functions
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream<CreateRoom2Req>(this);
        }

        public string GetJSON()
        {
            string jsonString = "{\"Emails\":[";
            if (emailCol != null)
            {
                for (int i = 0; i < emailCol.Count; ++i)
                {
                    jsonString += "\"" + Uri.EscapeDataString(emailCol[i]) + "\"";
                    // A comma is added only between entries, so two emails get one comma and there
                    // is no trailing comma.
                    if (i < emailCol.Count - 1)
                    {
                        jsonString += ",";
                    }
                }
            }
            jsonString += "],";
            jsonString += "\"StartTime\":\"" + Uri.EscapeDataString(this.startTime) + "\"";
            jsonString += ",\"EndTime\":\"" + Uri.EscapeDataString(this.endTime) + "\"";
            jsonString += "}";
            return jsonString;
        }

        /// <summary>
        /// Expects a parsed JSON object whose Emails member supports ToObject. Any missing member
        /// or wrong type is swallowed and gives false, but fields assigned before the failure keep
        /// their new values: if StartTime is missing, emailCol has already been replaced.
        /// </summary>
        public override Boolean InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            Boolean ret = false;

            try
            {

                dynamic o = json_o;

                // Replaces the list rather than appending, so emails from an earlier parse do not
                // carry over.
                this.emailCol = new List<string>();
                foreach (string email in ((string[])o.Emails.ToObject<string[]>()))
                {
                    this.emailCol.Add(Uri.UnescapeDataString(email));
                }
                this.startTime = Uri.UnescapeDataString((string)o.StartTime);
                this.endTime = Uri.UnescapeDataString((string)o.EndTime);

                ret = true;
            }
            catch (Exception)
            {
            }

            return ret;

        }

        /// <summary>
        /// The list element is appended even when there are no emails, so the reader always finds
        /// exactly one list node in XML this class wrote. Email text is written unescaped because
        /// the XML text node handles any escaping.
        /// </summary>
        private void AddEmails(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode listNode = doc.CreateElement(X_LIST);
            if (this.emailCol != null && this.emailCol.Count > 0)
            {
                foreach (string email in this.emailCol)
                {
                    XmlNode entryNode = doc.CreateElement(X_EMAIL);
                    entryNode.AppendChild(doc.CreateTextNode(email));
                    listNode.AppendChild(entryNode);
                }
            }
            commandNode.AppendChild(listNode);
        }

        /// <summary>
        /// Reads the email children in document order and ignores other child elements; no
        /// unescaping is done, matching AddEmails.
        /// </summary>
        private void GetEmails( ref XElement listNode)
        {
            this.emailCol = null;

            this.emailCol = new List<string>();

            foreach (XElement el in listNode.Elements(X_EMAIL).Select(el => el))
            {
                string entry = el.Value;

                this.emailCol.Add(entry);
            }
        }

        /// <summary>
        /// Writes the command id, status, start, end and email list in that order. Any exception
        /// yields null instead of a partial document.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref doc,  ref commandNode);               

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_START, this.startTime);
                AddXmlElementLevel2(ref doc, ref commandNode, X_END, this.endTime);

                AddEmails(ref doc, ref commandNode);
                
                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Parses fields only when the command id is the request id; any other id resets the
        /// message to a Fail state.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                if (this.CommandId == CapSureRemoteCmd.CreateRoom2ReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);

                    this.StatusResultId = (CapSureRemoteCmdResult)status;
                    
                    this.startTime     = GetXmlValueString(abstracts, X_START);
                    this.endTime     = GetXmlValueString(abstracts, X_END);

                    // Emails are read only when there is exactly one list element. With none or
                    // several, emailCol keeps its previous value, such as the constructor's empty
                    // list.
                    XElement[] optionList 
                                = abstracts.Elements(X_LIST).Select( el => el).ToArray();
                    if (optionList != null && optionList.Length == 1)
                    {
                        GetEmails(ref optionList[0]);
                    }
                }
                else
                {
                    this.Init(  ApplicationEndpoint.Unknown,  ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception while reading, such as a non-numeric status, falls back to the
                // same Fail state.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }

        #endregion
    }

    //
    //  Create Conference Response Command
    //
    [Serializable]
    public class CreateRoom2Resp : BaseMessage<CreateRoom2Resp>
    {
        /// <summary>
        /// Starts at -1 and stays there unless Init or one of the readers sets it.
        /// </summary>
        public int conferenceId;
        public string joinId;
        public string url;

        #region Constructor and Init
        public CreateRoom2Resp() : base()
        {
            CommandId           = CapSureRemoteCmd.CreateRoom2RespCmd;    //  command id
            SourceEndpoint        = ApplicationEndpoint.Unknown;  //default
            DestinationEndpoint   = ApplicationEndpoint.Unknown;  //default

            // member variable
            conferenceId = -1;
            joinId       = "";
            url       = "";
        }

        /// <summary>
        /// url is optional and defaults to empty, so callers without a video link can leave it out.
        /// </summary>
        public void Init(  ApplicationEndpoint sourceEndpoint,
                                 ApplicationEndpoint destinationEndpoint,
                                 CapSureRemoteCmdResult statusResultId, int confId, string jId, string url="")
        {
            this.SourceEndpoint       = sourceEndpoint;
            this.DestinationEndpoint  = destinationEndpoint;
            this.StatusResultId        = statusResultId;

            this.conferenceId             = confId;
            this.joinId                    = jId;
            this.url                      = url;

        }
        #endregion

        #region Standard internal functions
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream<CreateRoom2Resp>(this);
        }

        public string GetJSON()
        {
            // Result is the enum's underlying integer, and InitFromJSON casts it back.
            int iStatus = (int)(this.StatusResultId);
            // Unlike the request, joinId and url are inserted raw without escaping, and
            // InitFromJSON reads them without unescaping. For example, conference 12, join id
            // "abc" and an empty url give
            // {"Result":<status>,"ConferenceId":12,"JoinId":"abc","url":""}. The lowercase "url"
            // key must match the name read in InitFromJSON.
            string jsonString = "{\"Result\":"+ iStatus 
                + ",\"ConferenceId\":" + this.conferenceId
                + ",\"JoinId\":\"" + this.joinId
                + "\",\"url\":\"" + this.url
                + "\"}";
            return jsonString;
        }

        /// <summary>
        /// Each member is converted through a dynamic cast. The first failure returns false and
        /// leaves the fields assigned before it set.
        /// </summary>
        public override Boolean InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            Boolean ret = false;

            try
            {

                dynamic o = json_o;

                this.StatusResultId = (CapSureRemoteCmdResult)o.Result;
                this.conferenceId = (int)o.ConferenceId;
                this.joinId = (string)o.JoinId;
                this.url = (string)o.url;
                
                ret = true;
            }
            catch (Exception)
            {
            }

            return ret;

        }

        /// <summary>
        /// The url goes out under the X_VIDEOURL element, which InitfromXmlInternal reads back into
        /// url. Any exception yields null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref doc,  ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_CONFERENCEID, this.conferenceId);
                AddXmlElementLevel2(ref doc, ref commandNode, X_JOINID, this.joinId);
                AddXmlElementLevel2(ref doc, ref commandNode, X_VIDEOURL, this.url);
     
                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Mirrors GetXml. Only the reply command id is parsed; any other id, or any exception
        /// while reading, resets the message to a Fail state.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                if (this.CommandId == CapSureRemoteCmd.CreateRoom2RespCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);

                    this.StatusResultId = (CapSureRemoteCmdResult)status;

                    this.conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                    this.joinId       = GetXmlValueString(abstracts, X_JOINID);
                    this.url       = GetXmlValueString(abstracts, X_VIDEOURL);
                                      
                }
                else
                {
                    this.Init(  ApplicationEndpoint.Unknown,  ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
        #endregion
    }
}
