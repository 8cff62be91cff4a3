/*
 * Carries an upload-progress report: the session being uploaded, the total, success, failure and
 * pending file counts, and the sessions still waiting. The constructor fixes the command id to the
 * store-files status response and zeroes everything. Init then fills the fields and clears the
 * status to NoStatus before sending. The same fields travel three ways: the base binary stream, a
 * hand-built JSON string read back by InitFromJSON, and XML built by GetXml and read back by
 * InitfromXmlInternal. In the XML, each pending session becomes its own repeated element.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3StoreFilesStatusResp : BaseMessage<E3StoreFilesStatusResp>
    {
        public string SessionBeingUploaded;
        public int TotalFiles;
        public int Successes;
        public int Failures;
        public int PendingFiles;
        /// <summary>
        /// Each entry names a waiting session. The constructor starts it as an empty list rather
        /// than null, and GetJSON's foreach depends on that, since it cannot enumerate null.
        /// </summary>
        public List<string> PendingSessions;

        public E3StoreFilesStatusResp()
        {
            CommandId           = CapSureRemoteCmd.E3StoreFilesStatusRespCmd;
            SourceEndpoint      = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            SessionBeingUploaded = "";
            TotalFiles = 0;
            Successes = 0;
            TotalFiles = 0;
            Failures = 0;
            PendingFiles = 0;
            PendingSessions = new List<string>();
        }

        // message request procedure
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string currentSession, int totalFiles, int successes, int failures, int pending, List<string> pendingSessions)
        {
            SourceEndpoint      = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            SessionBeingUploaded = currentSession;
            TotalFiles = totalFiles;
            Successes = successes;
            Failures = failures;
            PendingFiles = pending;
            // The caller's list is stored by reference, not copied, so later changes the caller
            // makes to it show up in this message. A null here is skipped by GetXml, but GetJSON
            // needs a non-null list.
            PendingSessions = pendingSessions;
            StatusResultId      = CapSureRemoteCmdResult.NoStatus;
        }

        // Binary **************************************
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        // JSON ****************************************
        public string GetJSON()
        {
            int n;
            string pendingSessions;

            // n counts the items emitted so far, so a comma goes before every item except the
            // first. For sessions a and b the loop builds ["a","b"], and an empty list gives [].
            n = 0;
            pendingSessions = "[";
            foreach(var x in PendingSessions)
            {
                if (n++ > 0) pendingSessions += ",";

                pendingSessions += "\"" + x + "\"";
            }
            pendingSessions += "]";

           // Counters are written as bare numbers and the session name inside quotes. The property
           // names match the ones InitFromJSON reads back.
           return "{" + "\"SessionBeingUploaded\":" + "\"" + SessionBeingUploaded + "\"" + "," +
                        "\"TotalFiles\":" + TotalFiles + "," +
                        "\"Successes\":" + Successes + "," +
                        "\"Failures\":" + Failures + "," +
                        "\"PendingFiles\":" + PendingFiles + "," +
                        "\"PendingSessions\":" + pendingSessions + "" +
                "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool    result  = false;

            try
            {
                // Members are resolved at run time, so a missing member or a value that will not
                // convert throws. The catch then leaves result false, and any fields assigned
                // before the failing one keep their new values.
                dynamic json = json_o;
                this.SessionBeingUploaded   = (string)json.SessionBeingUploaded;
                this.TotalFiles             = (int)json.TotalFiles;
                this.Successes              = (int)json.Successes;
                this.Failures               = (int)json.Failures;
                this.PendingFiles           = (int)json.PendingFiles;
                // PendingSessions must convert to a string array. A fresh list is built from it,
                // replacing the old one.
                this.PendingSessions = new List<string>((string[])json.PendingSessions.ToObject<string[]>());

                result = true;
            }
            catch (Exception e)
            {
            }
            return result;
        }

        private void AddPendingSessions(ref XmlDocument doc, ref XmlNode commandNode)
        {
            // A null or empty list adds no elements, so the receiving GetPendingSessions ends with
            // an empty list.
            if ((PendingSessions != null) && (PendingSessions.Count > 0))
            {
                foreach (string pendingSession in PendingSessions)
                {
                    // Every session gets its own element with the same name, appended as a sibling
                    // of the counter elements directly under the command node.
                    XmlNode keyNode = doc.CreateElement(X_PENDINGSESSIONS);
                    keyNode.InnerText = pendingSession;
                    commandNode.AppendChild(keyNode);
                }
            }
        }
        private void GetPendingSessions(ref XElement abstracts)
        {
            PendingSessions = null;
            // Starts from a new empty list, so sessions from an earlier parse are dropped.
            PendingSessions = new List<string>();

            // Takes the text of every direct child with the pending-sessions name, in document
            // order, so the list comes back in the order AddPendingSessions wrote it.
            IEnumerable<string> keyResults =
                from el in abstracts.Elements(X_PENDINGSESSIONS)
                select (string)el;

            foreach (string pendingSession in keyResults)
                try
                {
                    PendingSessions.Add(pendingSession);
                }
                catch
                {
                }
        }

        // XML *************************
        public override byte[] GetXml()
        {
            byte[] retVal = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                // Elements go in this order: command id, status, current session, the four
                // counters, then the repeated pending-session elements. Any exception while
                // building returns null instead of bytes.
                CreateInitialXml(ref doc, ref commandNode);
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_CURRENTSESSION, SessionBeingUploaded);
                AddXmlElementLevel2(ref doc, ref commandNode, X_TOTALFILES, TotalFiles);
                AddXmlElementLevel2(ref doc, ref commandNode, X_SUCCESSFILES, Successes);
                AddXmlElementLevel2(ref doc, ref commandNode, X_FAILEDFILES, Failures);
                AddXmlElementLevel2(ref doc, ref commandNode, X_PENDINGFILES, PendingFiles);
                AddPendingSessions(ref doc, ref commandNode);
                retVal = XmlDocument2ByteArray(doc);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        // **********************************
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The incoming command is recorded first. Only the store-files status response is
                // parsed; any other command goes through the three-argument Init with Fail.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.E3StoreFilesStatusRespCmd)
                {
                    // The integer is cast straight to the enum, and C# accepts any value here,
                    // whether or not it names a member.
                    int temp = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId  = (CapSureRemoteCmdResult)temp;
                    SessionBeingUploaded = GetXmlValueString(abstracts, X_CURRENTSESSION);
                    TotalFiles  = GetXmlValueInt(abstracts, X_TOTALFILES);
                    Successes   = GetXmlValueInt(abstracts, X_SUCCESSFILES);
                    Failures    = GetXmlValueInt(abstracts, X_FAILEDFILES);
                    PendingFiles = GetXmlValueInt(abstracts, X_PENDINGFILES);
                    GetPendingSessions(ref abstracts);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // If any read throws, the message is marked Fail, and fields read before the throw
                // keep their values.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
