/*
 * Tells a client to leave a conference, carrying the reason and the conference id. The constructor
 * sets defaults of Unknown and -1, and Init fills in real values with a NoStatus result. GetXml
 * writes both values as integers, and InitfromXmlInternal reads them back when the command id
 * matches.
 */
using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /*
     * this notification informs the client that it should be
     * removed from the conference.
    */
    [Serializable]
    public class RemoveClientFromConferenceNotif : BaseMessage<RemoveClientFromConferenceNotif>
    {
        public RemoveFromConferenceReasonEnum reason;
        public int conferenceId;

        public RemoveClientFromConferenceNotif()
        {
            CommandId = CapSureRemoteCmd.RemoveClientFromConferenceNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Until Init or the XML reader replaces them, reason stays Unknown and conferenceId
            // stays -1.
            reason = RemoveFromConferenceReasonEnum.Unknown;
            conferenceId = -1;
        }

        public void Init(   ApplicationEndpoint sourceEndpoint, 
                            ApplicationEndpoint destinationEndpoint, 
                            RemoveFromConferenceReasonEnum _reason, 
                            int _conferenceId)
        {
            SourceEndpoint      = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            reason = _reason;
            conferenceId = _conferenceId;
            // There is no result argument, so Init always sets the status to NoStatus.
            StatusResultId      = CapSureRemoteCmdResult.NoStatus;
        }

        /*
        Byte Serialisation methods
        */
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /*
        XML Serialisation methods
        */
        public override byte[] GetXml()
        {
            byte[] xmlBuffer = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                // The reason goes out as its integer value, which the reader casts back to the
                // enum.
                AddXmlElementLevel2(ref doc, ref rootNode, X_REASON, (Int32)reason);
                AddXmlElementLevel2(ref doc, ref rootNode, X_CONFERENCEID, conferenceId);
               
                xmlBuffer = XmlDocument2ByteArray(doc);
            }
            catch
            {
                xmlBuffer = null;
            }

            return xmlBuffer;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Fields are read only when the command matches; otherwise, or on any exception,
                // an Init overload is called with unknown endpoints and a Fail result.
                if (CommandId == CapSureRemoteCmd.RemoveClientFromConferenceNotifCmd)
                {
                    // The cast accepts any integer, so a number outside the enum's named values
                    // still becomes a reason.
                    reason = (RemoveFromConferenceReasonEnum)GetXmlValueInt(abstracts, X_REASON);
                    conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                }
                else
                {
                    Init(   ApplicationEndpoint.Unknown,
                            ApplicationEndpoint.Unknown,
                           CapSureRemoteCmdResult.Fail
                           );
                }
            }
            catch
            {
                Init(   ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                       CapSureRemoteCmdResult.Fail
                       );
            }
        }


    }
}
