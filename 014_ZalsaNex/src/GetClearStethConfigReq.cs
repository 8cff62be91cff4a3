/*
 * A request message that carries no payload beyond its command id, source and destination
 * endpoints and a status result. The constructor fixes the command id, and Init sets the endpoints
 * and clears the status. GetXml writes the command id and status, and InitfromXmlInternal reads
 * the status back only when the incoming command matches. The JSON methods carry no data.
 */
namespace ZalsaNex
{
    using System;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    /// <summary>
    ///   A  class.
    /// </summary>
    [Serializable()]
    public class GetClearStethConfigReq : BaseMessage<GetClearStethConfigReq>
    {
        /// <summary>
        ///   A 'constructor'.
        /// </summary>
        public GetClearStethConfigReq()
        {
            // InitfromXmlInternal compares incoming commands against this id, so a message with
            // any other command falls into its Fail branch.
            CommandId           = CapSureRemoteCmd .GetClearStethConfigReqCmd;
            SourceEndpoint      = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <inheritdoc />
        public override byte[] GetTransportByteStream()
        {
            // The whole object goes through the base class byte stream helper, whereas GetXml
            // writes only two fields.
            return GetByteStream(this);
        }

        public void Init(ApplicationEndpoint sourceEndpoint,
                         ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Resetting the status means a freshly initialised request reports no result until one
            // is read back.
            StatusResultId      = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        ///   A public method.
        /// </summary>
        /// <returns> A string. </returns>
        public string GetJSON()
        {
            // There are no request fields to expose, so the result is always an empty JSON object.
            return "{}";
        }

        /// <inheritdoc />
        public override bool InitFromJSON(object json_o)
        {
            // Nothing is read from the input, so any JSON value is accepted as success.
            return true;
        }

        /// <inheritdoc />
        public override byte[] GetXml()
        {
            byte[]           bytes       = null;
            XmlDocument      doc         = null;
            System.Xml.XmlNode firstLevel = null;

            try
            {
                CreateInitialXml(ref doc, ref firstLevel);

                // Endpoints are not written here, so an XML round trip keeps only the command id
                // and status.
                AddXmlElementLevel2(ref doc, ref firstLevel, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref firstLevel, X_STATUS, StatusResultId2Str());

                bytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any failure while building the document yields null rather than partial bytes,
                // so callers must check for null.
                bytes = null;
            }

            return bytes;
        }

        protected override void InitfromXmlInternal(XElement        abstracts,
                                                    CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetClearStethConfigReqCmd)
                {
                    var s = GetXmlValueInt(abstracts, X_STATUS);
                    // The cast is unchecked, so an integer outside the enum's defined values is
                    // stored as is.
                    StatusResultId = (CapSureRemoteCmdResult) s;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown,
                         ApplicationEndpoint.Unknown,
                         CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A missing or unparsable status element lands here, leaving Unknown endpoints and
                // a Fail status.
                Init(ApplicationEndpoint.Unknown,
                     ApplicationEndpoint.Unknown,
                     CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
