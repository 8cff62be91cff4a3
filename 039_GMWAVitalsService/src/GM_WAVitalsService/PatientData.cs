/*
 * Holds a patient identifier together with how and when it was acquired, and serializes it for the
 * patient read command. The constructor sets unknown or none defaults. BuildXML writes the Command
 * and Result codes followed by each property, with enums written by name.
 */
using GM_WAMessage;
using MelreFen;

namespace GM_WAVitalsService
{
  class PatientData:DataObjBase
  {
    public PatientData()
    {
      ExtStatus = PatientExtStatus.PATIENTEXTSTATUS_NONE;
      Identifier = "";
      Method = PatientMethod.PATIENTMETHOD_UNKNOWN;
      Mode = PatientMode.PATIENTMODE_UNKNOWN;
      Source = PatientSource.PATIENTSOURCE_UNKNOWN;
      Status = DataStatus.DATA_NOT_AVAIL;
      // 1 January 1900 marks a time that was never set, and Status stays not available until a
      // caller changes it.
      STime = new System.DateTime(1900, 1, 1);
    }

    public PatientExtStatus ExtStatus { get; set; }
    public string Identifier { get; set; }
    public PatientMethod Method { get; set; }
    public PatientMode Mode { get; set; }
    public PatientSource Source { get; set; }
    public DataStatus Status { get; set; }
    public System.DateTime STime { get; set; }

    public override string BuildXML(GM_WAStatusResult result)
    {
      string str = "";

      int iCommand = (int)GM_WAAPICommand.PatientCmd_READ;
      int res = (int)result;

      str += BuildTag(Command_Tag, iCommand);
      str += BuildTag(Result_Tag, res);
      str += BuildTag(ExtStatus_Tag, ExtStatus.ToString());
      str += BuildTag(Identifier_Tag, Identifier);
      str += BuildTag(Method_Tag, Method.ToString());
      str += BuildTag(Mode_Tag, Mode.ToString());
      str += BuildTag(Source_Tag, Source.ToString());
      str += BuildTag(Status_Tag, Status.ToString());
      str += BuildTag(STime_Tag, STime.ToString());

      return str;

    }

  }
}
