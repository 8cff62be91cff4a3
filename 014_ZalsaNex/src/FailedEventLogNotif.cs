/*
 * Notification message carrying three strings, a timestamp, a machine name and a user name, along
 * with the command id and status. The sender fills it with Init and serializes it with GetXml.
 * GetXml writes the strings under X_TIMESTAMP, X_MACHINEID and X_USERNAME, and InitfromXmlInternal
 * reads them back under the same constants.
 */
using System;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class FailedEventLogNotif : BaseMessage<FailedEventLogNotif>
    {
        /// <summary>
        /// The three strings start empty rather than null, and the endpoints stay Unknown until
        /// Init runs.
        /// </summary>
        public FailedEventLogNotif() : base()
        {
            CommandId = CapSureRemoteCmd.FailedEventLogNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            TimeStamp = "";
            MachineName = "";
            Username = "";
        }
        public string TimeStamp;
        public string MachineName;
        public string Username;
        /// <summary>
        /// Resets the status to NoStatus and stores the three strings as given, without checking
        /// them or parsing the timestamp.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, String _timestamp, String _machinename, String _username)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            TimeStamp = _timestamp;
            MachineName = _machinename;
            Username = _username;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public override byte[] GetXml()
        {
            byte[] XmlByteArray = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode root = null;

            // Any exception while building or converting the document makes GetXml return null.
            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_TIMESTAMP, TimeStamp);
                // MachineName is written under X_MACHINEID, and InitfromXmlInternal reads it back
                // with the same constant.
                AddXmlElementLevel2(ref doc, ref root, X_MACHINEID, MachineName);
                AddXmlElementLevel2(ref doc, ref root, X_USERNAME, Username);

                XmlByteArray = XmlDocument2ByteArray(doc);
            }
            catch
            {
                XmlByteArray = null;
            }
            return XmlByteArray;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.FailedEventLogNotifCmd)
                {
                    Int32 status = base.GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    // The timestamp stays the raw string taken from the element; no date parsing
                    // happens here.
                    TimeStamp = GetXmlValueString(abstracts, X_TIMESTAMP);
                    MachineName = GetXmlValueString(abstracts, X_MACHINEID);
                    Username = GetXmlValueString(abstracts, X_USERNAME);
                }
                else
                {
                    // On a command mismatch or an exception, the status becomes Fail and the
                    // endpoints Unknown, while the three strings keep their earlier values.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
