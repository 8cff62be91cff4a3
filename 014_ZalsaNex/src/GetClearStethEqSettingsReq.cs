/*
 * Builds the request message whose only content is its command id and status, and converts it to
 * and from XML with the BaseMessage helpers. The constructor sets the command id and leaves both
 * endpoints Unknown until Init supplies them. GetXml writes the command id and status elements.
 * InitfromXmlInternal reads the status back only when the incoming command matches this class.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace ZalsaNex
{
    #region GetClearStethEqSettingsReq

    [Serializable()]
    public class GetClearStethEqSettingsReq : BaseMessage<GetClearStethEqSettingsReq>
    {
        public GetClearStethEqSettingsReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.GetClearStethEqSettingsReqCmd;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // A new request starts with NoStatus rather than a result value.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        #region XML

        public override byte[] GetXml()
        {
            byte[] d = null;
            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());

                d = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // If building fails with any exception, the caller gets null instead of a partial
                // document.
                d = null;
            }

            return d;
        }


        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Only the status element is read here. A different command id, or an exception
                // while reading, falls through to the three-argument Init with Unknown endpoints
                // and Fail.
                if (CommandId == CapSureRemoteCmd.GetClearStethEqSettingsReqCmd)
                {
                    // GetClearStethEqSettingsReqCmd

                    int s = GetXmlValueInt(abstracts, X_STATUS);
                    // The cast has no range check, so a number outside the enum's named values is
                    // kept as it is.
                    StatusResultId = (CapSureRemoteCmdResult)s;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
        #endregion
    }
    #endregion
}
