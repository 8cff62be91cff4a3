/*
 * Builds and reads a notification holding an enabled flag and a duration number, with no status
 * sent. Init fills both values along with the endpoints and sets NoStatus. GetXml writes the
 * command ID followed by the enabled and duration elements. InitfromXmlInternal reads those two
 * elements back only when the incoming command matches this notification.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ZalsaNex
{
    [Serializable]
    public class LockReconnectDiscoveryNotif : BaseMessage<LockReconnectDiscoveryNotif>
    {
        /// <summary>
        /// The constructor defaults these to false and 0. Only Init or XML parsing changes them
        /// afterwards.
        /// </summary>
        public bool enabled;
        public int duration;
        
        public LockReconnectDiscoveryNotif()
        :base()
        {
            CommandId = CapSureRemoteCmd.LockReconnectDiscoveryNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            enabled = false;
            duration = 0;
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, 
            bool _enabled, int _duration
            )
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;            
            enabled = _enabled;
            duration = _duration;
            // The status is fixed to NoStatus, and GetXml writes no status element. A parsed
            // instance therefore keeps whatever status it already held.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }     

        public override byte[] GetXml()
        {
            byte[] responseByteArray = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_ENABLED, enabled);
                AddXmlElementLevel2(ref doc, ref rootNode, X_DURATION, duration);
                responseByteArray = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // A null result tells the caller that building the document failed.
                responseByteArray = null;
            }
            return responseByteArray;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {

                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.LockReconnectDiscoveryNotifCmd)
                {
                    // If enabled is read but reading duration then throws, enabled already holds
                    // the new value when the catch calls the three-argument Init with a Fail
                    // result.
                    enabled = GetXmlValueBool(abstracts, X_ENABLED);
                    duration = GetXmlValueInt(abstracts, X_DURATION);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
