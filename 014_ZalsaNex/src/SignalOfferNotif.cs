/*
 * Carries a session description and a list of old-to-new stream id pairs between endpoints, and
 * converts it to and from a hand-built XML form. The constructor sets the offer command id and
 * unknown endpoints, and Init fills in the endpoints and payload. GetXml writes the command id,
 * the session description and a list element whose items each hold an old and a new stream id.
 * InitfromXmlInternal reads the same elements back and rebuilds the list through GetStreamUpdates.
 */
using System;
using System.Collections.Generic;
using System.Linq; //For XML parsing

namespace ZalsaNex
{
    public class StreamUpdateItem
    {
        /// <summary>
        /// Written and read as the first child of its list item, with StreamId_New as the second.
        /// </summary>
        public string StreamId_Old { get; set; }
        public string StreamId_New { get; set; }

        public StreamUpdateItem()
        {

        }
    }

    [Serializable]
    public class Signal_OfferNotif : BaseMessage<Signal_OfferNotif>
    {
#region Message Parameters

        public System.String sessionDescription;
        /// <summary>
        /// Null until Init or a parsed list sets it; GetXml treats null like an empty list and
        /// writes an empty list element.
        /// </summary>
        public List<StreamUpdateItem> streamUpdates; 

#endregion

		public Signal_OfferNotif() : base()
		{
            //Initialize empty message with default parameter values
            this.CommandId = CapSureRemoteCmd.Signal_OfferNotifCmd;
			this.SourceEndpoint = ApplicationEndpoint.Unknown;
			this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this.sessionDescription = "";
            this.streamUpdates = null;
		}    

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, System.String _sessionDescription, List<StreamUpdateItem> _streamUpdates)
		{
			this.SourceEndpoint = sourceEndpoint;
			this.DestinationEndpoint = destinationEndpoint;
            this.sessionDescription = _sessionDescription;
            // The list is stored by reference, so later changes the caller makes to it show up in
            // the next GetXml.
            this.streamUpdates = _streamUpdates;
        }

        public override byte[] GetTransportByteStream()
		{
            return GetByteStream(this);
		}

        private void AddStreamUpdates(ref System.Xml.XmlDocument doc, ref System.Xml.XmlNode commandNode)
        {
            // The list element is created and attached whether or not there are items, so a null
            // or empty streamUpdates still yields one empty list element, which GetStreamUpdates
            // turns into an empty list rather than null.
            System.Xml.XmlNode ulNode = doc.CreateElement(BaseMessage<Signal_OfferNotif>.X_LIST);
            if(streamUpdates != null)
            {
                foreach (StreamUpdateItem streamUpdateItem in streamUpdates)
                {
                    System.Xml.XmlNode liNode = doc.CreateElement(BaseMessage<Signal_OfferNotif>.X_STREAMUPDATEITEM);

                    System.Xml.XmlNode streamIdOldNode = doc.CreateElement(BaseMessage<Signal_OfferNotif>.X_STREAMID_OLD);
                    streamIdOldNode.AppendChild(doc.CreateTextNode(streamUpdateItem.StreamId_Old));
                    liNode.AppendChild(streamIdOldNode);

                    System.Xml.XmlNode streamIdNewNode = doc.CreateElement(BaseMessage<Signal_OfferNotif>.X_STREAMID_NEW);
                    streamIdNewNode.AppendChild(doc.CreateTextNode(streamUpdateItem.StreamId_New));
                    liNode.AppendChild(streamIdNewNode);

                    ulNode.AppendChild(liNode);
                }
            }

            commandNode.AppendChild(ulNode);
        }

        private void GetStreamUpdates(ref System.Xml.Linq.XElement listNode)
        {
            streamUpdates = null;
            // A fresh list replaces any earlier one, so parsing never merges with items from a
            // previous message; only direct item children of the given list element are read.
            streamUpdates = new List<StreamUpdateItem>();
            var innerElements = from el in listNode.Elements(BaseMessage<Signal_OfferNotif>.X_STREAMUPDATEITEM) select el;

            foreach (var element in innerElements)
            {
                StreamUpdateItem streamUpdateItem = new StreamUpdateItem();

                streamUpdateItem.StreamId_Old = GetXmlValueString(element, BaseMessage<Signal_OfferNotif>.X_STREAMID_OLD);
                streamUpdateItem.StreamId_New = GetXmlValueString(element, BaseMessage<Signal_OfferNotif>.X_STREAMID_NEW);

                streamUpdates.Add(streamUpdateItem);
            }

        }

        /// <remarks>
        /// We do not use builtin serializer for XML because the XMLSerializer's reflection-based optimization is disabled for security reasons
        /// https://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer%28v=vs.110%29.aspx#ShareSection
        /// </remarks>
        public override byte[] GetXml()
        {
            byte[] retByteArray = null;
            System.Xml.XmlDocument xmlDocument = null;
            System.Xml.XmlNode commandNode = null;
            try
            {
                //1. Create the XML tree in memory
                CreateInitialXml(ref xmlDocument, ref commandNode);

                //8. Add our parameters to the XML tree
                AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<Signal_OfferNotif>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<Signal_OfferNotif>.X_SESSIONDESCRIPTION, this.sessionDescription);
                // The stream update list goes in last, as a sibling of the command id and session
                // description under the command node.
                AddStreamUpdates(ref xmlDocument, ref commandNode);

                //9. Create and return the byte array (.Save may throw - so need to call within a try block)
                retByteArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                // Any exception while building or saving gives the caller null rather than a
                // partial byte array.
                retByteArray = null;
            }
            return retByteArray;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.Signal_OfferNotifCmd)
                {
                    this.sessionDescription = GetXmlValueString(abstracts, BaseMessage<Signal_OfferNotif>.X_SESSIONDESCRIPTION);

                    var innerElements = from el in abstracts.Elements(BaseMessage<Signal_OfferNotif>.X_LIST) select el;
                    var structs = innerElements.ToArray();
                    // Only the first list element is read; if there is none, streamUpdates keeps
                    // its current value, which is null for a freshly constructed message.
                    if (structs != null && structs.Length >= 1) // if we have a list.
                    {
                        // only worried about the first structure.
                        GetStreamUpdates(ref structs[0]);
                    } 
                }
                else
                {
                    // A command id other than the offer command leaves the fields unread; the
                    // three-argument Init overload is called with Fail instead, as in the catch
                    // below.
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                //Clear parameters, etc as appropriate
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }

	}

}
