/*
 * Builds and parses the read card request, which carries a command id, the endpoints and a status
 * but no data of its own. Init sets the endpoints and resets the status to NoStatus. The JSON form
 * is an empty object, and InitFromJSON reads nothing beyond what the base call handles. The XML
 * form carries the command id and status, and InitfromXmlInternal reads the status back when the
 * command id matches.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// ReadCard command
    /// </summary>
    [Serializable]
    public class ReadCardReq : BaseMessage<ReadCardReq>
    {
        public ReadCardReq()
        {
            CommandId = CapSureRemoteCmd.ReadCardReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // NoStatus marks a request with no outcome yet, and it is the value GetXml then writes
            // into the status element.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The request has no fields of its own, so its JSON body is always an empty object.
            return "{}";
        }

        public override bool InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);

            bool b = false;

            try
            {
                // Nothing is read from the JSON here, so once the base call returns the result is
                // true.
                b = true;
            }
            catch (System.Exception)
            {
            }

            return (b);
        }

        public override byte[] GetXml()
        {
            byte[] buffer = null;

            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);

                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());

                buffer = XmlDocument2ByteArray(doc);
            }
            catch
            {
                buffer = null;
            }

            return (buffer);
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.ReadCardReqCmd)
                {
                    int i = GetXmlValueInt(abstracts, X_STATUS);
                    // The cast has no range check, as in the reply types, so an unknown number is
                    // kept as it is.
                    StatusResultId = (CapSureRemoteCmdResult)i;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception during decoding leaves Unknown endpoints and a Fail result.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
