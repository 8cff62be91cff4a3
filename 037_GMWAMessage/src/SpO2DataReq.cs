/*
 * Request carrying only SpO2DataReqCmd and a NoStatus result, serialized into a TransportMessage
 * envelope by the base class.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class SpO2DataReq:BaseMessage<SpO2DataReq>
    {

        public SpO2DataReq()
        {
            CommandId = GM_WA_Command.SpO2DataReqCmd;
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
