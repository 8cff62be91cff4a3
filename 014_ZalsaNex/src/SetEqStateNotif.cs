/*
 * Notifies a peer of an EQType value as a message with transport-byte and XML forms. Init sets the
 * endpoints and the type and resets the status to NoStatus. GetXml writes the type as its integer
 * value and InitfromXmlInternal casts that integer back, so both ends must share the same EQType
 * numbering.
 */
using ZalsaNex;
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable()]
    public class SetEqStateNotif : BaseMessage<SetEqStateNotif>
    {
        /// <summary>
        /// Defaults to EQType.Extended when the message is built without Init.
        /// </summary>
        public EQType _eqType;

        public SetEqStateNotif()
        {
            CommandId = CapSureRemoteCmd.SetEqStateNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _eqType = EQType.Extended;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, EQType eqType)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._eqType = eqType;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }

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
                // Stored as the underlying integer rather than the enum name.
                AddXmlElementLevel2(ref xmlDoc, ref element, X_EQ2TYPE, (int)_eqType);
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
                CommandId = command;
                if (CommandId == CapSureRemoteCmd.SetEqStateNotifCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    // A C# enum cast accepts any integer, so a value outside EQType's members is
                    // kept as is, without error.
                    _eqType = (EQType)GetXmlValueInt(abstracts, X_EQ2TYPE);
                }
                else
                {
                    // The argument is a CapSureRemoteCmdResult, so this binds to an Init overload
                    // other than the EQType one above.
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
