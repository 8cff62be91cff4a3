/*
 * Requests the start of a session and carries no payload of its own. GetJSON returns an empty
 * object and GetXml writes only the initial template. Reading from XML accepts only this class's
 * own command id, and any other id or any exception falls back to a Fail status.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class StartMercurySessionReq : BaseMessage<StartMercurySessionReq>
    {

        public StartMercurySessionReq()
        {
            CommandId = CapSureRemoteCmd.StartMercurySessionReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// Sets only the endpoints and clears the status to NoStatus.
        /// </summary>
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

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            // Nothing is read from the JSON object, so this returns true once the base call returns.
            return true;
        }

        public override byte[] GetXml()
        {
            byte[] rgchStream = null;
            System.Xml.XmlDocument obXmlDoc = null;
            System.Xml.XmlNode obRootNode = null;
            try
            {
                // initial template
                CreateInitialXml(ref obXmlDoc, ref obRootNode);
                // Unlike the other messages, this adds no child elements, so the byte array holds
                // only what CreateInitialXml produced.
                rgchStream = XmlDocument2ByteArray(obXmlDoc);
            }
            catch
            {
                rgchStream = null;
            }
            return rgchStream;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Compares against this class's own command id; any
                // other id takes the Fail path.
                if (CommandId == CapSureRemoteCmd.StartMercurySessionReqCmd)
                {
                    // Status is the only value read here, and if reading it throws, the catch
                    // below sets Fail.
                    int statnum = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statnum;

                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Falls back to Unknown endpoints and a Fail status for any exception in the read
                // above.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }

    }
}
