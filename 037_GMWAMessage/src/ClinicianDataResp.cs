/*
 * Response holding a clinician identifier and its status enums. The constructor presets the
 * command id plus unknown or unavailable placeholders, Init overwrites them all along with the
 * status result, and GetTransportByteStream serializes through the shared envelope path.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class ClinicianDataResp:BaseMessage<ClinicianDataResp>
    {
        public MelreFen.ClinicianExtStatus ExtStatus;
        public string Identifier;
        public MelreFen.ClinicianMethod Method;
        public MelreFen.ClinicianMode Mode;
        public MelreFen.ClinicianSource Source;
        public MelreFen.DataStatus Status;
        public System.DateTime STime;



        public ClinicianDataResp()
        {
            CommandId = GM_WA_Command.ClinicianDataRespCmd;      
        
            ExtStatus = MelreFen.ClinicianExtStatus.CLINICIANEXTSTATUS_NONE;
            // Identifier starts as an empty string rather than null, so a reply read before Init
            // still has a zero-length string.
            Identifier = "";
            // CLINICIANMETHOD_UNKNOWN has value 1, not the enum's zero member
            // CLINICIANMETHOD_NONE, so this placeholder differs from the field's default value.
            Method = MelreFen.ClinicianMethod.CLINICIANMETHOD_UNKNOWN;
            Mode = MelreFen.ClinicianMode.CLINICIANMODE_UNKNOWN;
            Source = MelreFen.ClinicianSource.CLINICIANSOURCE_UNKNOWN;
            Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            STime = new DateTime(1900,1,1);
        }

        /// <summary>
        /// Plain field copy with no validation: a null identifier is stored as null.
        /// </summary>
        public  void Init(GM_WAStatusResult statusResultId,
          MelreFen.ClinicianExtStatus extStatus,
          string identifier,
          MelreFen.ClinicianMethod method,
          MelreFen.ClinicianMode mode,
          MelreFen.ClinicianSource source,
          MelreFen.DataStatus status,
          System.DateTime stime
            )
        {
            StatusResultId=statusResultId;
          
            this.ExtStatus = extStatus;
            this.Identifier = identifier;
            this.Method = method;
            this.Mode = mode;
            this.Source = source;
            this.Status = status;
            this.STime = stime;         
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
    }


   
}
