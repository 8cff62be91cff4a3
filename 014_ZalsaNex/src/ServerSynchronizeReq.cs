using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Linq;

// Synchronize request

namespace ZalsaNex
{
    /// <summary>
    /// This class instance can be used to request the server state machines to start synchronizing
    /// wit hhardware reader state.
    /// </summary>
    [Serializable]
    public class ServerSynchronizeReq : BaseMessage<ServerSynchronizeReq>
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ServerSynchronizeReq()
        {
            CommandId = CapSureRemoteCmd.ServerSynchronizeReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            // This message has no payload fields, so the command id and endpoints are its whole
            // state.
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>Initalizes class.</summary>
        /// <param name="sourceEndpoint">source (sender) application endpoint.</param>
        /// <param name="destinationEndpoint">destination application endpoint.</param>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Gets byte stream representation of this class.
        /// </summary>
        /// <returns>byte array of this + serializer UUID.</returns>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Gets XML of instance.
        /// </summary>
        /// <returns>byte array XML</returns>
        public override byte[] GetXml()
        {
            byte[] bRetArray = null;
            XmlDocument xd = null;
            XmlNode xDoot = null;

            try // this particular command actually only requires commandId as payload, so in theory, actually do not need this.
            {
                CreateInitialXml(ref xd, ref xDoot);
                // Only the command id is written. No status element is emitted, even though the
                // reader below tries to read one.
                AddXmlElementLevel2(ref xd, ref xDoot, X_COMMAND_ID, CommandId2Str());
                bRetArray = XmlDocument2ByteArray(xd);
            }
            catch
            {
                bRetArray = null;
            }
            return (bRetArray);
        }

        protected override void InitfromXmlInternal(
            XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId ==
                    CapSureRemoteCmd.ServerSynchronizeReqCmd)
                {
                    // If the status element is absent, any exception from this read is caught
                    // below and the message is marked Fail.
                    int ss = GetXmlValueInt(abstracts, X_STATUS);
                    // The integer is cast to the enum without a range check, so an unknown number
                    // is kept as an undefined enum value.
                    StatusResultId = (CapSureRemoteCmdResult)ss;
                }
                else
                {
                    // This is the three-argument base Init. The two-argument Init here would reset
                    // the status to NoStatus instead of Fail.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
