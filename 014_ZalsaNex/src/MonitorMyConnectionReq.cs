/*
 * Defines a connection-monitoring request with no payload of its own. Its JSON form is an empty
 * object, and JSON parsing only runs the base step. Its XML form carries the command ID and the
 * status, and InitfromXmlInternal reads them back only when the command matches.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class MonitorMyConnectionReq : BaseMessage<MonitorMyConnectionReq>
    {
        public MonitorMyConnectionReq()
        {
            CommandId = CapSureRemoteCmd.MonitorMyConnectionReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(
            ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint)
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
            // The request has no fields beyond the base ones, so its JSON body is empty.
            return "{}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // Base parsing runs first, and any exception it throws is not caught here.
            base.InitFromJSON(json_o);
            bool ret = false;

            try
            {
                // Nothing is read from the JSON, so success is reported once the base call
                // returns.
                ret = true;
            }
            catch (Exception)
            {
            }

            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] xmlByteStream = null;
            System.Xml.XmlDocument myDocument = null;
            System.Xml.XmlNode root = null;
            try
            {
                CreateInitialXml(ref myDocument, ref root);
                AddXmlElementLevel2(ref myDocument, ref root, X_COMMAND_ID, CommandId2Str());
                // The status is written through StatusResultId2Str; InitfromXmlInternal reads it
                // back with GetXmlValueInt and casts it to the enum.
                AddXmlElementLevel2(ref myDocument, ref root, X_STATUS, StatusResultId2Str());

                xmlByteStream = XmlDocument2ByteArray(myDocument);
            }
            catch
            {
                xmlByteStream = null;
            }
            return xmlByteStream;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {

                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.MonitorMyConnectionReqCmd)
                {
                    int statusResult = GetXmlValueInt(abstracts, X_STATUS);

                    StatusResultId = (CapSureRemoteCmdResult)statusResult;
                }
                else
                {
                    // Any other command, or an exception while reading, resets to Unknown
                    // endpoints and a Fail result through the three-argument Init.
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
