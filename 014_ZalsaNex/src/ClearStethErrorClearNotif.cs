/*
 * Represents the notification counterpart of the error-clear command, with the same empty payload
 * but its own command id. It writes XML holding only the command id and status, and it sends an
 * empty JSON object. When reading XML, it restores the status only if the incoming id matches this
 * notification. A mismatch or an exception passes Fail to Init.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    public class ClearStethErrorClearNotif : BaseMessage<ClearStethErrorClearNotif>
    {
        public ClearStethErrorClearNotif()
        {
            // Endpoints stay unknown until Init supplies them, and Init also resets the status to
            // NoStatus.
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.ClearStethErrorClearNotifCmd;
        }

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
		{
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			StatusResultId = CapSureRemoteCmdResult.NoStatus;
		}

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // No data accompanies this notification, so the JSON body is an empty object.
            return "{}";
        }

        public override bool InitFromJSON(Object json_o)
        {
            // Success is reported once the base call returns, because there are no fields to read.
            base.InitFromJSON(json_o);
            bool success = false;
            try
            {
                success = true;
            }
            catch (Exception)
            {

            }
           
            return success;
        }

        public override byte[] GetXml()
        {
            byte[] returnValue = null;
            XmlDocument xdoc = null;
            XmlNode root = null;
            try
            {
                CreateInitialXml(ref xdoc, ref root);
                AddXmlElementLevel2(ref xdoc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xdoc, ref root, X_STATUS, StatusResultId2Str());
                returnValue = XmlDocument2ByteArray(xdoc);
            }
            catch
            {
                // If building the document throws, the caller gets null instead of partial XML.
                returnValue = null;
            }
            return returnValue;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.ClearStethErrorClearNotifCmd)
                {
					// The status is read as an integer and cast to the result enum.
					int rstEnum = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult)rstEnum;
				}
                else
                {
                    // An id belonging to another message ends in the Fail result with unknown
                    // endpoints.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // An exception while reading is treated the same way as a mismatched id.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
