/*
 * Carries a server address string and a port number as a message with transport-byte and XML
 * forms, and no JSON form. Init fills in the endpoints, address and port and resets the status to
 * NoStatus. GetXml or GetTransportByteStream then serializes those fields. On the receiving side,
 * InitfromXmlInternal restores them only when the command id matches.
 */
using ZalsaNex;
using System;
using System.Xml;
using System.Xml.Linq;


namespace ZalsaNex
{
    [Serializable()]
    public class SetEncounterConnectServerConfigReq : BaseMessage<SetEncounterConnectServerConfigReq>
    {
        /// <summary>
        /// Starts empty and holds whatever text the sender supplied; this class applies no format
        /// check.
        /// </summary>
        public string _serverIpUrl;
        /// <summary>
        /// Starts at 0 and is written to XML as an integer with no range check.
        /// </summary>
        public int _serverPort;

        public SetEncounterConnectServerConfigReq()
        {
            CommandId = CapSureRemoteCmd.SetEncounterConnectServerConfigReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _serverIpUrl = "";
            _serverPort = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint
                         , string serverIpUrl, int serverPort)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._serverIpUrl = serverIpUrl;
            this._serverPort = serverPort;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
                return (GetByteStream(this));
        }

        /// <summary>
        /// Elements are written in this order: command id, status, address, port. Any exception
        /// gives null rather than a partial document.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument xmlDoc = null;
            XmlNode element = null;
            try
            {
                CreateInitialXml(ref xmlDoc, ref element);
                AddXmlElementLevel2(ref xmlDoc, ref element, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref element, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref element, X_SERVERIP, _serverIpUrl);
                AddXmlElementLevel2(ref xmlDoc, ref element, X_SERVERPORT, _serverPort);
                ret = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd command)
        {
            try
            {
                // CommandId is overwritten with the incoming command before the comparison, so a
                // mismatched message keeps the foreign id while taking the Fail path.
                CommandId = command;
                if (CommandId == CapSureRemoteCmd.SetEncounterConnectServerConfigReqCmd)
                {
                    // The status is cast from its integer without checking that it names a defined
                    // result.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    _serverIpUrl = GetXmlValueString(abstracts, X_SERVERIP);
                    _serverPort = GetXmlValueInt(abstracts, X_SERVERPORT);
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Fields read before a failing lookup, such as the status, have already been
                // assigned by the time this fallback runs.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
