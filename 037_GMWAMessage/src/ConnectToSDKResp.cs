/*
 * Reply to a connect request: IsConnected starts false, Init records the result status and the
 * connection flag, and GetTransportByteStream returns envelope bytes built by
 * BaseMessage.GetByteStream.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class ConnectToSDKResp:BaseMessage<ConnectToSDKResp>
    {        
        public bool IsConnected;
    
        
        public ConnectToSDKResp()
        {           
            CommandId = GM_WA_Command.ConnectToSDKRespCmd;                       
            // Because of this explicit false, a reply that never went through Init reports not
            // connected.
            IsConnected = false;
           
        }

        public void Init(GM_WAStatusResult statusResultId, bool isConnected)
        {
            StatusResultId = statusResultId;          
            this.IsConnected = isConnected;                 
        }            

      

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);         
        }

    }


   
}
