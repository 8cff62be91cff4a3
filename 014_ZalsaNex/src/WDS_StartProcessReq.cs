/*
 * Requests that a process be started and identifies it by a Guid, with a command id and status
 * like the other messages. Init sets the endpoints and the id and clears the status to NoStatus.
 * GetXml writes the command id, the status and the identifier. InitfromXmlInternal reads the
 * status and the identifier back only for a matching command. Any other command, or a read error,
 * calls Init with Unknown endpoints and a Fail result.
 */
using System;
using System.Xml.Linq;
using System.Xml;


namespace ZalsaNex
{
    [Serializable()]
    public class WDS_StartProcessReq : BaseMessage<WDS_StartProcessReq>
    {
        /// <summary>
        /// Names the process to start. It is serialized as text under X_IDENTIFIER and parsed back
        /// with GetXmlValueGuid.
        /// </summary>
        public Guid uid;

        public WDS_StartProcessReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // The command id is set here, so even an uninitialized instance serializes as this
            // request.
            CommandId = CapSureRemoteCmd.WDSStartProcessReqCmd;
            uid = Guid.Empty;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
                           Guid _uid)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            this.uid = _uid;
            // The status is set to NoStatus because a request has no result yet.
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
                AddXmlElementLevel2(ref xmlDoc, ref nodeRoot, X_STATUS, StatusResultId2Str());
                // Guid.ToString() without a format uses the hyphenated 36-character form, which
                // GetXmlValueGuid reads back.
                AddXmlElementLevel2(ref xmlDoc, ref nodeRoot, X_IDENTIFIER, uid.ToString());
                DataReturn = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any exception during building returns null rather than a partial document.
                DataReturn = null;
            }
            return DataReturn;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The received command is assigned before it is compared, so the test checks what
                // arrived and not the constructor's value.
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.WDSStartProcessReqCmd)
                {
                    var result = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)result;
                    // This element is read after the status, so a malformed identifier leaves
                    // StatusResultId already set when control moves to the catch.
                    uid = GetXmlValueGuid(abstracts, X_IDENTIFIER);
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
                // An unreadable status or identifier ends here and gets the same Fail reset as a
                // wrong command.
                Init(
                        ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail
                    );
            }
        }

    }
}
