/*
 * Patient identification reply, built like ClinicianDataResp. The constructor presets the command
 * id, an empty Identifier, unknown enums, DATA_NOT_AVAIL and a year-1900 STime, and Init
 * overwrites them all along with the status result.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{   
    [Serializable]
    public class PatientDataResp:BaseMessage<PatientDataResp>
    {
        public MelreFen.PatientExtStatus ExtStatus;
        public string Identifier;
        public MelreFen.PatientMethod Method;
        public MelreFen.PatientMode Mode;
        public MelreFen.PatientSource Source;
        public MelreFen.DataStatus Status;
        public System.DateTime STime;



        public PatientDataResp()
        {
            CommandId = GM_WA_Command.PatientDataRespCmd;
           
           
            ExtStatus = MelreFen.PatientExtStatus.PATIENTEXTSTATUS_NONE;
            // Empty rather than null, so code reading a reply sent before Init gets a zero-length
            // identifier.
            Identifier = "";
            Method = MelreFen.PatientMethod.PATIENTMETHOD_UNKNOWN;
            Mode = MelreFen.PatientMode.PATIENTMODE_UNKNOWN;
            Source = MelreFen.PatientSource.PATIENTSOURCE_UNKNOWN;
            Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            STime = new DateTime(1900,1,1);
        }

        /// <summary>
        /// Copies each argument without validation; the identifier is kept exactly as given,
        /// including null.
        /// </summary>
        public  void Init(GM_WAStatusResult statusResultId, 
          MelreFen.PatientExtStatus extStatus,
          string identifier,
          MelreFen.PatientMethod method,
          MelreFen.PatientMode mode,
          MelreFen.PatientSource source,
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
            // The serialized bytes include the inherited command id and status fields alongside
            // the fields above.
            return GetByteStream(this);

        }
    }


   
}
