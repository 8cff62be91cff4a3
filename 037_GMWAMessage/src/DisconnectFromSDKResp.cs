/*
 * Reply to a disconnect request carrying the result status and an IsDisconnected flag. The flag
 * stays false until Init sets it, and serialization goes through the base class envelope.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class DisconnectFromSDKResp:BaseMessage<DisconnectFromSDKResp>
    {
        public bool IsDisconnected;

        public DisconnectFromSDKResp()
        {
            CommandId = GM_WA_Command.DisconnectFromSDKRespCmd;
            IsDisconnected = false;
        }


        public void Init(GM_WAStatusResult statusResultId, bool isDisconnected)
        {
            StatusResultId = statusResultId;
            this.IsDisconnected = isDisconnected;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

    }
}
