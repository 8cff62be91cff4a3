/*
 * Reply carrying one location string, which is empty until Init stores it with the status result;
 * its bytes come from the shared TransportMessage path.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class LocationDataResp:BaseMessage<LocationDataResp>
    {
        public string Location;


        public LocationDataResp()
        {
            CommandId = GM_WA_Command.LocationDataRespCmd;    
            Location = "";
        }

        public  void Init(GM_WAStatusResult statusResultId, string location)
        {
            StatusResultId = statusResultId;    
            // Nothing checks the argument, so a null location is stored as null.
            this.Location = location;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);

        }
    }


   
}
