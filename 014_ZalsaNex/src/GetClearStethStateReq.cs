/*
 * Builds the request message that carries only its command id and status, with JSON and XML forms.
 * The constructor sets the command id and leaves both endpoints Unknown until Init supplies them.
 * The JSON side has no fields: it writes an empty object and reads nothing. GetXml writes the
 * command id and status elements. InitfromXmlInternal restores the status only when the incoming
 * command matches this class.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace ZalsaNex
{
    #region GetClearStethStateReq

    [Serializable()]
    public class GetClearStethStateReq : BaseMessage<GetClearStethStateReq>
    {
        public GetClearStethStateReq()
        {
            CommandId = CapSureRemoteCmd.GetClearStethStateReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // The status is reset to NoStatus each time Init runs.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        #region JSON

        public string GetJSON()
        {
            // The message has no payload, so its JSON form is always an empty object.
            return @"{}";
        }

        public override bool InitFromJSON(Object json_o)
        {
            // Returns true for any input, null included, and does not call base.InitFromJSON, so
            // JSON sets no field on this message.
            return true;
        }

        #endregion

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
                // Any exception turns the result into null rather than a partial byte array.
                d = null;
            }

            return d;
        }


        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // The status is read only when cmd is this class's own id. Any other id, or an
                // exception from the read, takes the Fail reset with Unknown endpoints.
                if (CommandId == CapSureRemoteCmd.GetClearStethStateReqCmd)
                {
                    // GetClearStethStateReqCmd

                    int s = GetXmlValueInt(abstracts, X_STATUS);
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
