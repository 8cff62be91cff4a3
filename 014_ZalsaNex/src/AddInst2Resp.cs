/*
 * Represents the reply to an add-instrument command as a message holding a single status result,
 * and converts it to and from a transport byte stream, a JSON object and an XML document. The
 * constructor fixes the command id and leaves both endpoints Unknown, so Init is needed to set the
 * real endpoints and status. The JSON and XML readers catch their own parsing errors, reporting
 * false or falling back to a Fail status.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Xml;

namespace ZalsaNex
{
    /// <summary>
    /// Response to the add instrument command, carrying the status result.
    /// </summary>
    [Serializable]
    public class AddInst2Resp : BaseMessage<AddInst2Resp>
    {
        public AddInst2Resp()
        {
            CommandId = CapSureRemoteCmd.AddInst2RespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The status is written as its integer value, so a status whose value is 1 yields
            // {"Result":1}.
            int resultIdInt = (Int32)StatusResultId;
            return "{\"Result\":" + resultIdInt + "}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool success = false;

            try
            {
                // A missing or unconvertible Result property throws during dynamic binding; the
                // catch turns that into a false return and leaves the previous status unchanged.
                StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                success = true;
            }
            catch (Exception) { };
            return success;
        }

        // XML Serialize From Prototype
        public override Byte[] GetXml()
        {
            Byte[] mybytearray = null;

            XmlDocument xmlDoc = null;
            XmlNode docNode = null;
            try
            {
                CreateInitialXml(ref xmlDoc, ref docNode);
                AddXmlElementLevel2(ref xmlDoc, ref docNode, X_COMMAND_ID, this.CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref docNode, X_STATUS, this.StatusResultId2Str());
                mybytearray = this.XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any failure while building the XML yields null, so callers must check for it.
                mybytearray = null;
            }
            return mybytearray;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                // Only a matching command id reads the status element; any other id resets the
                // message to Fail with Unknown endpoints, just as a read error does below.
                if (this.CommandId == CapSureRemoteCmd.AddInst2RespCmd)
                {
                    int StatusResultIdInt = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)StatusResultIdInt;
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
