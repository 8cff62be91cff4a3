/*
 * Payload-free temperature request: the constructor sets TemperatureDataReqCmd, Init sets
 * NoStatus, and GetTransportByteStream returns the two-layer serialized bytes from BaseMessage.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class TemperatureDataReq:BaseMessage<TemperatureDataReq>
    {

        public TemperatureDataReq()
        {
            CommandId = GM_WA_Command.TemperatureDataReqCmd;
        }

        public void Init()
        {
            StatusResultId = GM_WAStatusResult.NoStatus;           
        }   

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }


   

    }
}
