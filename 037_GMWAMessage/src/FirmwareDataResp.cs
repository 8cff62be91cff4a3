/*
 * Firmware reply holding a description string and a version string, both empty until Init stores
 * them with the status result; GetTransportByteStream wraps it through BaseMessage.GetByteStream.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class FirmwareDataResp:BaseMessage<FirmwareDataResp>
    {
        public string Description;
        public string Version;


        public FirmwareDataResp()
        {
            CommandId = GM_WA_Command.FirmwareDataRespCmd;    
            Description = "";
            Version = "";
        }

        public  void Init(GM_WAStatusResult statusResultId, string description, string version)
        {
            StatusResultId = statusResultId;
            // Strings are stored as passed, so a null argument replaces the empty default.
            this.Description = description;              
            this.Version = version;
                
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);

        }
    }


   
}
