/*
 * Announces whether a session is active and which folder holds its images. GetXml writes the flag
 * and path as the in-session and path elements after the command id and status, and
 * InitfromXmlInternal reads the same elements back. Otherwise the payload moves through
 * GetTransportByteStream and the base GetByteStream. Init sets endpoints and payload for an
 * outgoing notice and clears the status to NoStatus.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3SessionStateChangeNotif : BaseMessage<E3SessionStateChangeNotif>
    {
        /// <summary>
        /// The constructor sets these to false and an empty path, so a default-built notice reports
        /// no session.
        /// </summary>
        public bool _inSession;
        public string _imageFolderPath;

        public E3SessionStateChangeNotif()
        {
            CommandId = CapSureRemoteCmd.E3SessionStateChangeNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _inSession = false;
            _imageFolderPath = "";
        }
        /// <summary>
        /// Fills an outgoing notification in one call, and the status is always reset to NoStatus.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool inSession, string imageFolderPath)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _inSession = inSession;
            _imageFolderPath = imageFolderPath;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlRoot = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlRoot);

                // child1 -- Level2
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_COMMAND_ID, CommandId2Str());

                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_STATUS, StatusResultId2Str());

                // The bool is passed to its own AddXmlElementLevel2 overload and read back with
                // GetXmlValueBool. Both sides must keep using X_INSESSION.
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_INSESSION, _inSession);

                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_PATH, _imageFolderPath);

                ret = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any exception while building returns null, so callers must check for it.
                ret = null;
            }

            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.E3SessionStateChangeNotifCmd)
                {
                    int aresult = 0;
                    aresult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)aresult;

                    // Flag and path are read only when cmd matches this notification. A thrown
                    // exception sends the message to the Fail fallback below.
                    _inSession = GetXmlValueBool(abstracts, X_INSESSION);
                    _imageFolderPath = GetXmlValueString(abstracts, X_PATH);
                }
                else
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
