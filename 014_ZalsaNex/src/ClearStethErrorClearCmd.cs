/*
 * Represents a command that carries no data beyond endpoints, a command id and a status. GetXml
 * writes only the command id and status, and GetJSON emits an empty object. When reading XML,
 * InitfromXmlInternal restores the status only if the incoming command id matches this command.
 * Otherwise, or on any exception, it passes Fail to Init.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    public class ClearStethErrorClearCmd : BaseMessage<ClearStethErrorClearCmd>
    {
        public ClearStethErrorClearCmd()
        {
            // New instances start with unknown endpoints, and Init sets them and resets the status
            // to NoStatus before sending.
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.ClearStethErrorClearCmd;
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
            // There are no fields to send, so the JSON body is an empty object.
            return "{}";
        }

        public override bool InitFromJSON(Object json_o)
        {
            // Returns true once the base call returns, because there is nothing else to read from
            // the JSON.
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
                // Any exception while building the document yields null rather than partial XML.
                returnValue = null;
            }
            return returnValue;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.ClearStethErrorClearCmd)
                {
					// The status travels as an integer and is cast back to the result enum.
					int rstEnum = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult)rstEnum;
				}
                else
                {
                    // A mismatched command id marks this message with the Fail result and unknown
                    // endpoints.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception while reading also ends in the Fail result with unknown endpoints.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
