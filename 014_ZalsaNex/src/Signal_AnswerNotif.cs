/*
 * Carries a session description and a list of stream id replacements, each pairing an old id with
 * a new one, for the answer signal. GetXml writes the command id, the description and a list
 * element built by AddStreamUpdates. InitfromXmlInternal reads the description and rebuilds the
 * list from the first list element through GetStreamUpdates. A null list is written as an empty
 * list element and read back as an empty list, so null does not survive a round trip. A mismatched
 * command id or a parse failure resets the message through the inherited three-argument Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class Signal_AnswerNotif : BaseMessage<Signal_AnswerNotif>
    {
        public string sessionDescription;
        /// <summary>
        /// Null by default. Init stores the caller's list reference, so later edits to that list
        /// show up in the next GetXml.
        /// </summary>
        public List<StreamUpdateItem> streamUpdates;

        // CTOR
        public Signal_AnswerNotif()
        {
            CommandId = CapSureRemoteCmd.Signal_AnswerNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            sessionDescription = "";
            streamUpdates = null;
        }

        /// <summary>
        /// Init sets only the endpoints and the payload; StatusResultId is left as it was, and
        /// GetXml writes no status element.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, 
            string _sessionDescription,
            List<StreamUpdateItem> _streamUpdates)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;

            // Instance data
            sessionDescription = _sessionDescription;
            streamUpdates = _streamUpdates;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Builds one list element with one child per item, and each child holds the old and the
        /// new stream id as text. The list element is appended even when streamUpdates is null or
        /// empty, so the reader always finds it. For example, two items give a list with two item
        /// nodes, each having two children.
        /// </summary>
        private void AddStreamUpdates(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode list_xml = doc.CreateElement(X_LIST);
         
            if (streamUpdates != null)
            {
                foreach (var item in streamUpdates)
                {
                    // A null entry in streamUpdates throws a NullReferenceException when its ids
                    // are read, and GetXml's catch then turns that into a null result.
                    XmlNode item_node = doc.CreateElement(X_STREAMUPDATEITEM);

                    XmlNode streamId_Old_xml = doc.CreateElement(X_STREAMID_OLD);
                    // CreateTextNode text is escaped when the document is saved, so ids may
                    // contain characters such as < or &.
                    streamId_Old_xml.AppendChild(doc.CreateTextNode(item.StreamId_Old));
                    item_node.AppendChild(streamId_Old_xml);

                    XmlNode streamId_New_xml = doc.CreateElement(X_STREAMID_NEW);
                    streamId_New_xml.AppendChild(doc.CreateTextNode(item.StreamId_New));
                    item_node.AppendChild(streamId_New_xml);

                    list_xml.AppendChild(item_node);
                }
            }

            commandNode.AppendChild(list_xml);
        }

        /// <summary>
        /// Replaces streamUpdates with a new list filled from the item children of the given list
        /// element, in document order. Children with other names are skipped, and an empty list
        /// element yields an empty list rather than null.
        /// </summary>
        void GetStreamUpdates(ref XElement listNode)
        {
            streamUpdates = null;
            streamUpdates = new List<StreamUpdateItem>();

            var listitems = from el in listNode.Elements(X_STREAMUPDATEITEM)
                select el;

            foreach (var listitem in listitems)
            {
                StreamUpdateItem item = new StreamUpdateItem();

                item.StreamId_Old = GetXmlValueString(listitem, X_STREAMID_OLD);
                item.StreamId_New = GetXmlValueString(listitem, X_STREAMID_NEW);

                streamUpdates.Add(item);
            }
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;

            // create root
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_SESSIONDESCRIPTION, sessionDescription);
                AddStreamUpdates(ref doc, ref commandNode);

                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret = null;
            } // end try-catch

            // done.
            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.Signal_AnswerNotifCmd)
                {
                    sessionDescription = GetXmlValueString(abstracts, X_SESSIONDESCRIPTION);

                    // Only direct list children of abstracts are considered, and only the first
                    // one is read; any further list elements are ignored. When no list element
                    // exists, streamUpdates keeps whatever value it held before.
                    XElement[] lists = (from el in abstracts.Elements(X_LIST) select el).ToArray();
                    if (lists != null)
                    {
                        if (lists.Length >= 1)
                        {
                            GetStreamUpdates(ref lists[0]);
                        }
                    }
                }
                else
                {
                    // With a mismatched command id the description and the list keep their earlier
                    // values.
                    this.Init(ApplicationEndpoint.Unknown, 
                        ApplicationEndpoint.Unknown, 
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, 
                    ApplicationEndpoint.Unknown, 
                    CapSureRemoteCmdResult.Fail);
            } // end try-catch
        } // end InitfromXml
    }
}
