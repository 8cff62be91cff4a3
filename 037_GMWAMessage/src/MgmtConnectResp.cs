/*
 * Management connect reply shaped like ConnectToSDKResp but tagged MgmtConnectRespCmd, whose value
 * 5000 is fixed explicitly. IsConnected starts false, and Init sets it along with the status
 * result.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class MgmtConnectResp:BaseMessage<MgmtConnectResp>
    {        
        public bool IsConnected;
    
        
        public MgmtConnectResp()
        {           
            CommandId = GM_WA_Command.MgmtConnectRespCmd;                       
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
