/*
 * SpO2 reading reply. The constructor presets unknown enums, zero HR and Sat, a year-1900 STime
 * and DATA_NOT_AVAIL. Init overwrites every field along with the status result, and
 * GetTransportByteStream wraps the object through BaseMessage.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class SpO2DataResp:BaseMessage<SpO2DataResp>
    {
        public MelreFen.SpO2ExtStatus ExtStatus;
        public MelreFen.SpO2Method Method;
        public MelreFen.SpO2Mode Mode;
        /// <summary>
        /// Source uses the same enum type as InstalledModule, so both start at SPO2SOURCE_UNKNOWN.
        /// </summary>
        public MelreFen.SpO2Module Source;
        public MelreFen.DataStatus Status;
        public System.DateTime STime;
        public int HR;
        public int Sat;
        public bool Enabled;
        public MelreFen.SpO2Module InstalledModule;
        /// <summary>
        /// These initializers run before the constructor body, which leaves the error fields alone;
        /// only Init replaces them.
        /// </summary>
        public Int64 ErrClassID = 0;
        public Int64 ErrorCode = 0;
        public string ErrorText = "";
        public string Description="";       




        public SpO2DataResp()
        {
            CommandId = GM_WA_Command.SpO2DataRespCmd;
         
            ExtStatus = MelreFen.SpO2ExtStatus.SPO2EXTSTATUS_NONE;
            Method = MelreFen.SpO2Method.SPO2METHOD_UNKNOWN;
            Mode = MelreFen.SpO2Mode.SPO2MODE_UNKNOWN;
            Source = MelreFen.SpO2Module.SPO2SOURCE_UNKNOWN;
            Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            STime = new DateTime(1900,1,1);
            HR = 0;
            Sat = 0;
            Enabled = false;
            InstalledModule = MelreFen.SpO2Module.SPO2SOURCE_UNKNOWN;
        }

        /// <summary>
        /// Arguments are stored without checks: HR and Sat are kept as raw integers with no range
        /// limits, and null strings replace the empty defaults.
        /// </summary>
        public void Init(
          GM_WAStatusResult statusResultId,
          MelreFen.SpO2ExtStatus extStatus,
          MelreFen.SpO2Method method,
          MelreFen.SpO2Mode mode,
          MelreFen.SpO2Module source,
          MelreFen.DataStatus status,
          System.DateTime stime,
          int hr,
          int sat,
          bool enabled,
          MelreFen.SpO2Module installedModule,
          Int64 errClassID,
          Int64 errorCode,
          string errorText,
          string description
            )
        {
            StatusResultId=statusResultId;
            this.ExtStatus = extStatus;
            this.Method = method;
            this.Mode = mode;
            this.Source = source;
            this.Status = status;
            this.STime = stime;
            this.HR = hr;
            this.Sat = sat;
            this.Enabled = enabled;
            this.InstalledModule = installedModule;
            this.ErrClassID = errClassID;
            this.ErrorCode = errorCode;
            this.ErrorText = errorText;
            this.Description = description;          
        }

        /// <summary>
        /// The bytes contain every field above plus the inherited command id and status.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);         
        }
    }


   
}
