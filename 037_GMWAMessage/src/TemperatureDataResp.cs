/*
 * Temperature reply. The constructor presets placeholder enums and a zero Temperature, and Init
 * overwrites every field along with the status result. The two getters treat the stored float as
 * kelvin and convert it to Fahrenheit or Celsius.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class TemperatureDataResp:BaseMessage<TemperatureDataResp>
    {
        public MelreFen.TempExtStatus ExtStatus;
        public MelreFen.TempMethod Method;
        public MelreFen.TempMode Mode;
        public MelreFen.TempModule Source;
        public MelreFen.DataStatus Status;
        public DateTime STime;
        public float Temperature;
        public Int64 ErrClassID = 0;
        public Int64 ErrorCode = 0;
        public string ErrorText = "";
        public string Description = "";




        public TemperatureDataResp()
        {
            CommandId = GM_WA_Command.TemperatureDataRespCmd;        
            ExtStatus = MelreFen.TempExtStatus.TEMPEXTSTATUS_NONE;
            Method = MelreFen.TempMethod.TEMPMETHOD_UNKNOWN;
            // Mode starts at ADULT_AXIL, a concrete mode, while the other enums here start at an
            // unknown or none member.
            Mode = MelreFen.TempMode.ADULT_AXIL;
            Source = MelreFen.TempModule.TEMPMOD_UNKNOWN;
            Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            STime = new DateTime(1900, 1, 1);
            // This zero placeholder reads as -273.15 from GetTemperatureCelsius and about -459.67
            // from GetTemperatureFahrenheit.
            Temperature = 0.0f;
        }

        public void Init(
          GM_WAStatusResult statusResultId,
          MelreFen.TempExtStatus extStatus,
          MelreFen.TempMethod method,
          MelreFen.TempMode mode,
          MelreFen.TempModule source,
          MelreFen.DataStatus status,
          System.DateTime stime, 
          float temperature,
          Int64 errClassID,
          Int64 errorCode,
          string errorText,
          string description
         )
        {
            this.StatusResultId=statusResultId;
            this.ExtStatus = extStatus;
            this.Method = method;
            this.Mode = mode;
            this.Source = source;
            this.Status = status;
            this.STime = stime;            
            this.Temperature = temperature;
            this.ErrClassID = errClassID;
            this.ErrorCode = errorCode;
            this.ErrorText = errorText;
            this.Description = description;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);         
        }

        public float GetTemperatureFahrenheit()
        {
            // conversion = (9/5) * (K - 273.15) + 32
            double tempInK = Temperature;

            double result =  ((1.8 * (tempInK - 273.15)) + 32.0);

            return (float) result; 
        }

        public float GetTemperatureCelsius()
        {
            // conversion = K - 273.15

            double tempInK = Temperature;

            // Example: 310.15 gives about 37.0, and the float storage residue can leave a value
            // such as 36.99999 rather than exactly 37.
            double result =  tempInK - 273.15;

            return (float) result; 

        }

    






    }


   
}
