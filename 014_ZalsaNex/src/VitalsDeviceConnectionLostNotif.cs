/*
 * Builds and parses a device-connection-lost notification that passes between application
 * endpoints. The message carries nothing beyond its command id and status, so its JSON form is an
 * empty object and its XML form holds only those two elements. XML parsing restores the status
 * only when the command id matches this message type. Any other id, or any read error, leaves the
 * message with Unknown endpoints and a Fail status.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZalsaNex
{
    [Serializable]
    public class VitalsDeviceConnectionLostNotif : BaseMessage<VitalsDeviceConnectionLostNotif>
    {
        /// <summary>
        /// The command id is set here, so a message created with new already names its type before
        /// Init is called.
        /// </summary>
        public VitalsDeviceConnectionLostNotif()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = DraneRenRemoteCmd.VitalsDeviceConnectionLostNotifCmd;
        }

        /// <summary>
        /// Resetting the status to NoStatus means an instance reused after a failed parse no longer
        /// carries the Fail result.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            return "{}";
        }

        /// <summary>
        /// No fields past the base ones are read, so the result is true whenever the base call
        /// returns.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ret_val = false;
            try
            {
                ret_val = true;
            }
            catch (Exception ex)
            {
            }
            return ret_val;
        }

        /// <summary>
        /// Any exception while building the document returns null, never a partial byte array.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] ret_val = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode rootnode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootnode);
                AddXmlElementLevel2(ref doc, ref rootnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootnode, X_STATUS, StatusResultId2Str());
                ret_val = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret_val = null;
            }
            return ret_val;
        }

        /// <summary>
        /// Endpoints are not read from the XML here; only the command id and, for a matching id,
        /// the integer status cast to the result enum.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.VitalsDeviceConnectionLostNotifCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)status;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
