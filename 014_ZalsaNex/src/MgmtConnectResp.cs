/*
 * Carries the reply to a management connect request: a connected flag plus the inherited endpoints
 * and status result. Init fills them, and the base GetByteStream serializes the object.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class MgmtConnectResp : BaseMessage<MgmtConnectResp>
    {
        // CommandID + StatusResultId parameters are inherited from BaseMessage - there is no need to re-add them here
        public bool IsConnected; //Default Value - false;

        public MgmtConnectResp()
        {
            CommandId = CapSureRemoteCmd.MgmtConnectRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            IsConnected = false;
        }

        public void Init(
            ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint,
            CapSureRemoteCmdResult statusResultId,
            bool isConnected)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Unlike the request classes, here the caller supplies the status result.
            StatusResultId = statusResultId;

            IsConnected = isConnected;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
    }
}
