/*
 * Builds a management disconnect request that carries only endpoints. Init sets them and resets
 * the status to NoStatus, and GetTransportByteStream passes the object to the base serializer.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class MgmtDisconnectReq : BaseMessage<MgmtDisconnectReq>
    {
        public MgmtDisconnectReq()
        {
            CommandId = CapSureRemoteCmd.MgmtDisconnectReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(
            ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
    }
}
