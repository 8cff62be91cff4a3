using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Linq;

// Synchronize response

namespace ZalsaNex
{
    /// <summary>
    /// This class instance contains the response to requesting the server to synchronize its
    /// state with the hardware reader states.
    /// </summary>
    [Serializable]
    public class ServerSynchronizeResp : BaseMessage<ServerSynchronizeResp>
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ServerSynchronizeResp()
        {
            CommandId = CapSureRemoteCmd.ServerSynchronizeRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>Initalizes class.</summary>
        /// <param name="sourceEndpoint">source (sender) application endpoint.</param>
        /// <param name="destinationEndpoint">destination application endpoint.</param>
        /// <param name="statusResultId">generic response command result.</param>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
                         CapSureRemoteCmdResult statusResultId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Unlike the request messages, the caller chooses the status here, because the status
            // is the payload of the reply.
            StatusResultId = statusResultId; // status to check is this operation done correctly from management module point of view.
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

            try
            {
                CreateInitialXml(ref xd, ref xDoot);
                AddXmlElementLevel2(ref xd, ref xDoot, X_COMMAND_ID, CommandId2Str());
                // The status goes out as a string and is read back by GetXmlValueInt, so
                // StatusResultId2Str must produce an integer string for the round trip to work.
                AddXmlElementLevel2(ref xd, ref xDoot, X_STATUS, StatusResultId2Str());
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
                    CapSureRemoteCmd.ServerSynchronizeRespCmd)
                {
                    int ss = GetXmlValueInt(abstracts, X_STATUS);
                    // The integer is cast without a range check, so an undefined status number
                    // passes through unchanged.
                    StatusResultId = (CapSureRemoteCmdResult)ss;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A parse failure makes the reply itself read as Fail, which a receiver cannot
                // tell apart from a real failed synchronisation.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
