/*
 * Device identity reply. The constructor fills in empty strings, a zero run time and a year-1900
 * DT. Init replaces every field along with the status result before GetTransportByteStream wraps
 * the object.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class DeviceDataResp:BaseMessage<DeviceDataResp>
    {
        public DateTime DT;
        public string DeviceGuid;
        public string ModelName;
        public string ModelNumber;
        public int RunTime;
        public string SerialNumber;



        public DeviceDataResp()
        {
           
            CommandId = GM_WA_Command.DeviceDataRespCmd;
            // These are placeholders: readers of a reply sent before Init get empty text rather
            // than null and can recognise the year-1900 DT.
            DT = new DateTime(1900,1,1);    
            DeviceGuid = "";
            ModelName = "";
            ModelNumber = "";
            RunTime = 0;
            SerialNumber = "";
        }

        /// <summary>
        /// Every argument is copied as given, with no unit conversion on runTime and no null checks
        /// on the strings.
        /// </summary>
        public  void Init(GM_WAStatusResult statusResultId, DateTime dt, 
          string deviceGuid, 
          string modelName, 
          string modelNumber, 
          int runTime, 
          string serialNumber
            )
        {
            StatusResultId = statusResultId;
            this.DT = dt;                 
            this.DeviceGuid = deviceGuid;                
            this.ModelName = modelName;               
            this.ModelNumber = modelNumber;               
            this.RunTime = runTime;                
            this.SerialNumber = serialNumber;               
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);         
        }
    }


   
}
