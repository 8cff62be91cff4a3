/*
 * Carries the three values sdpMLineIndex, sdpMid and candidate for the signalling candidate
 * notification. Init sets the endpoints and the three values. GetXml writes them after the command
 * id, with the index as an integer element and the other two as text, and returns null if building
 * fails. InitfromXmlInternal reads the values back in the same order for a matching command id. A
 * mismatched command id or any exception resets the message through the inherited three-argument
 * Init with unknown endpoints and Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class Signal_CandidateNotif : BaseMessage<Signal_CandidateNotif>
    {
        /// <summary>
        /// Defaults to 0 and travels as an integer element; the reader parses it back with
        /// GetXmlValueInt.
        /// </summary>
        public int sdpMLineIndex;
        public string sdpMid;
        public string candidate;

        // CTOR
        public Signal_CandidateNotif()
        {
            CommandId = CapSureRemoteCmd.Signal_CandidateNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            sdpMLineIndex = 0;
            sdpMid = "";
            candidate = "";
        }

        /// <summary>
        /// Init leaves StatusResultId as it was, and GetXml writes no status element, so the status
        /// is not part of this message's XML.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, 
            int _sdpMLineIndex,
            string _sdpMid,
            string _candidate)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;

            // Instance data
            sdpMLineIndex = _sdpMLineIndex;
            sdpMid = _sdpMid;
            candidate = _candidate;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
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
                // The index is written first, then sdpMid, then candidate.
                AddXmlElementLevel2(ref doc, ref commandNode, X_SDPMLINEINDEX, sdpMLineIndex);
                AddXmlElementLevel2(ref doc, ref commandNode, X_SDPMID, sdpMid);
                AddXmlElementLevel2(ref doc, ref commandNode, X_CANDIDATE, candidate);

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

                if (CommandId == CapSureRemoteCmd.Signal_CandidateNotifCmd)
                {
                    // Fields are read in the order they were written. If one read throws, earlier
                    // fields already hold new values and later ones keep their old values when the
                    // catch runs its reset.
                    sdpMLineIndex = GetXmlValueInt(abstracts, X_SDPMLINEINDEX);
                    sdpMid = GetXmlValueString(abstracts, X_SDPMID);
                    candidate = GetXmlValueString(abstracts, X_CANDIDATE);
                }
                else
                {
                    // With a mismatched command id all three fields keep their earlier values.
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
