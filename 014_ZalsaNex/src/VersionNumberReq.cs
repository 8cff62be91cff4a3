/*
 * Builds a version-number request, which carries no payload beyond its header fields. Init sets
 * the endpoints and resets the status to NoStatus. GetJSON gives an empty object, and GetXml gives
 * only the document from CreateInitialXml, with no command id or status element.
 * InitfromXmlInternal reads the status when the command id matches. Any failure there falls back
 * to Unknown endpoints and a Fail result.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class VersionNumberReq : BaseMessage<VersionNumberReq>
    {
        public VersionNumberReq()
            : base()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.VersionNumberReqCmd;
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
            return "{}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool retValue = false;

            try
            {
               
                // There is no field to read, so the method returns true whenever base.InitFromJSON
                // returns without throwing.
                retValue = true;
            }
            catch (Exception ex)
            {

            }
            return retValue;
        }

        public override byte[] GetXml()
        {
            byte[] retValue = null;
            XmlDocument xmlDoc = null;
            XmlNode rootNode = null;

            try
            {
                // No elements are added, so the bytes hold only what CreateInitialXml builds.
                CreateInitialXml(ref xmlDoc, ref rootNode);
                retValue = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                retValue = null;
            }

            return retValue;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.VersionNumberReqCmd)
                {
                   
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    
                }
                else
                {
                    // This class's Init takes only two endpoints, so this three-argument call
                    // binds to an inherited overload.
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
