/*
 * Carries one blood-pressure reading back to the requester. The constructor sets the response
 * command id and placeholder values, Init overwrites every field including the status result, and
 * GetTransportByteStream wraps the object through BaseMessage. The two mmHg getters pass the raw
 * Diastolic or Systolic integer through ConvertTommHg, which divides by 100 and rounds.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class BloodPressureDataResp:BaseMessage<BloodPressureDataResp>
    {

        public int Diastolic;
        public MelreFen.NIBPExtStatus ExtStatus;
        public int HR;
        public int MAP;
        public MelreFen.NIBPMethod Method;
        public MelreFen.NIBPMode Mode;
        public MelreFen.NIBPSource Source;
        public MelreFen.DataStatus Status;
        public System.DateTime STime;
        public int Systolic;
        public MelreFen.NIBPDisplayUnits DisplayUnits;
        public MelreFen.NIBPMAPDisplay MAPDisplay;

        /// <summary>
        /// Field initializers run before the constructor body, so the error fields start at zero
        /// and empty text; Init replaces them.
        /// </summary>
        public Int64 ErrClassID = 0;
        public Int64 ErrorCode = 0;
        public string ErrorText = "";
        public string Description="";






        public BloodPressureDataResp()
        {
            CommandId = GM_WA_Command.BloodPressureDataRespCmd;

            Diastolic = 0;            
            ExtStatus = MelreFen.NIBPExtStatus.NIBPEXTSTATUS_NONE;
            HR = 0;
            MAP = 0;
            Method = MelreFen.NIBPMethod.NIBPMETHOD_UNKNOWN;
            Mode = MelreFen.NIBPMode.NIBPMODE_UNKNOWN;
            Source = MelreFen.NIBPSource.NIBPSOURCE_UNKNOWN;
            // A DATA_NOT_AVAIL Status together with the year-1900 STime marks a response that
            // never went through Init.
            Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            STime = new DateTime(1900,1,1);
            Systolic = 0;
            // DisplayUnits is only stored; the getters below do not read it when converting.
            DisplayUnits = MelreFen.NIBPDisplayUnits.NIBP_KPA;
            MAPDisplay = MelreFen.NIBPMAPDisplay.NIBP_DISABLE;
        }

        /// <summary>
        /// Copies each argument straight into its field with no range or null checks, so a null
        /// errorText or description replaces the empty-string default.
        /// </summary>
        public void Init(
          GM_WAStatusResult statusResultId,
          int diastolic,
          MelreFen.NIBPExtStatus extStatus,
          int hr,
          int map,
          MelreFen.NIBPMethod method,
          MelreFen.NIBPMode mode,
          MelreFen.NIBPSource source,
          MelreFen.DataStatus status,
          System.DateTime stime,
          int systolic,
          MelreFen.NIBPDisplayUnits displayUnits,
          MelreFen.NIBPMAPDisplay mapDisplay,
          Int64 errClassID,
          Int64 errorCode,
          string errorText,
          string description
            )
        {
            StatusResultId=statusResultId;
            this.Diastolic = diastolic;
            this.ExtStatus = extStatus;
            this.HR = hr;
            this.MAP = map;
            this.Method = method;
            this.Mode = mode;
            this.Source = source;
            this.Status = status;
            this.STime = stime;
            this.Systolic = systolic;
            this.DisplayUnits = displayUnits;
            this.MAPDisplay = mapDisplay;
            this.ErrClassID = errClassID;
            this.ErrorCode = errorCode;
            this.ErrorText = errorText;
            this.Description = description;            
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);         
        }

    
        /// <summary>
        /// Divides in decimal, which avoids binary fraction error, then rounds half away from zero:
        /// 12050 becomes 120.5 and then 121, and -12050 becomes -121. Convert.ToInt32 cannot
        /// overflow, because the quotient is at most int.MaxValue / 100.
        /// </summary>
        private int ConvertTommHg(int value)
        {
            decimal kPatommHg = 100;
            decimal dvalue = (decimal)value;

            decimal diastolicResult = dvalue / kPatommHg;


            diastolicResult = Math.Round(diastolicResult, MidpointRounding.AwayFromZero);

            return Convert.ToInt32(diastolicResult);


        }

        /// <summary>
        /// Same conversion applied to Diastolic: 8049 becomes 80.49 and then 80.
        /// </summary>
        public int GetDiastolicInmmHg()
        {
            return ConvertTommHg(this.Diastolic);
        }

        public int GetSystolicInmmHg()
        {
            return ConvertTommHg(this.Systolic);
        }

    }


   
}
