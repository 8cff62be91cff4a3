/*
 * Requests a subscription, and holds nothing beyond the endpoints, the command id and a status.
 * Init sets the two endpoints and the status NoStatus, and GetXml then writes the command id and
 * the status. InitfromXmlInternal reads the status back only when the received command matches
 * this request. A mismatch or a read error calls Init with Unknown endpoints and a Fail result.
 */
using System;
using System.Xml.Linq;
using System.Xml;


namespace ZalsaNex
{
    [Serializable()]
    public class WDS_SubscriptionReq : BaseMessage<WDS_SubscriptionReq>
    {

        public WDS_SubscriptionReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // The command id is set at construction, so a request created without Init still
            // serializes as this request.
            CommandId = CapSureRemoteCmd.WDSSubscriptionReqCmd;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // The status becomes NoStatus because a request has no result. Without a call to Init,
            // both endpoints stay Unknown.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] DataReturn = null;
            XmlDocument xmlDoc = null;
            XmlNode nodeRoot = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref nodeRoot);

                AddXmlElementLevel2(ref xmlDoc, ref nodeRoot, X_COMMAND_ID, CommandId2Str());
                // The status element is written even for a request, so the parser below always
                // finds X_STATUS for this command.
                AddXmlElementLevel2(ref xmlDoc, ref nodeRoot, X_STATUS, StatusResultId2Str());
                DataReturn = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Returns null instead of a partial document when any step of building the XML
                // throws.
                DataReturn = null;
            }
            return DataReturn;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The received command is assigned before the comparison, so the check tests the
                // incoming value.
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.WDSSubscriptionReqCmd)
                {
                    var result = GetXmlValueInt(abstracts, X_STATUS);
                    // The integer is cast without validation, so a number outside the enum, such
                    // as 99, is kept as it is.
                    StatusResultId = (CapSureRemoteCmdResult)result;
                }
                else
                {
                    Init(
                            ApplicationEndpoint.Unknown,
                            ApplicationEndpoint.Unknown,
                            CapSureRemoteCmdResult.Fail
                        );
                }
            }
            catch
            {
                // If X_STATUS is missing or is not an integer, the exception ends here and gets
                // the same Fail reset as a wrong command.
                Init(
                        ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail
                    );
            }
        }

    }
}
