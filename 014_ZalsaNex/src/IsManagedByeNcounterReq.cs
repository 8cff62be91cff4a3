/*
 * Models a request with no payload of its own: it carries only the command id, the endpoints and a
 * status. Init sets the endpoints and a NoStatus result before sending. GetXml writes the command
 * id and status, while GetJSON returns an empty object. InitfromXmlInternal reads the status back
 * and falls back to a Fail status when the element belongs to another command or parsing throws.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex;

namespace ZalsaNex
{
    [Serializable]
    public class IsManagedByeNcounterReq : BaseMessage<IsManagedByeNcounterReq>
    {
        public IsManagedByeNcounterReq() : base()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.IsManagedByeNcounterReqCmd;
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Init always sets the status to NoStatus, whatever it held before.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        //Get Porotocal Message Function
        public override byte[] GetTransportByteStream()
        {
            return this.GetByteStream(this);
        }

        public string GetJSON()
        {
            // The JSON form carries no members, not even the status that the XML form includes.
            return "{}";
        }

        //função para generar o código XML
        public override byte[] GetXml()
        {
            // Any exception during building yields null instead of a partial buffer.
            byte[] xmlBuffer = null;
            XmlDocument xDoc = null; // create the XML doc
            XmlNode xPerson = null; // create a node for a person
            try
            {
                CreateInitialXml(ref xDoc, ref xPerson);
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_STATUS, StatusResultId2Str());
                xmlBuffer = XmlDocument2ByteArray(xDoc);
            }
            catch
            {
                xmlBuffer = null;
            }
            return xmlBuffer;
        }

        //função de inicialização do objeto de transcrição há partir do XML
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.IsManagedByeNcounterReqCmd)
                {
                    // The status is the only value read back, matching the two elements that
                    // GetXml writes.
                    int statusResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResultId;
                }
                else
                {
                    // No three-argument Init is declared here, so this call goes to an inherited
                    // overload with Unknown endpoints and a Fail status.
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
