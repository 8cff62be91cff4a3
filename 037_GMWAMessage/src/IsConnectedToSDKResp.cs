/*
 * Reply to the connection-state query: IsConnected defaults to false, and Init sets it together
 * with the status result before GetTransportByteStream wraps the object in a TransportMessage.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class IsConnectedToSDKResp:BaseMessage<IsConnectedToSDKResp>
    {
        public bool IsConnected;


        public IsConnectedToSDKResp()
        {
            CommandId = GM_WA_Command.IsConnectedToSDKRespCmd;
            IsConnected = false;
        }

        public void Init(GM_WAStatusResult statusResultId, bool isConnected)
        {
            StatusResultId=statusResultId;
            this.IsConnected = isConnected;        
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
    }
}
