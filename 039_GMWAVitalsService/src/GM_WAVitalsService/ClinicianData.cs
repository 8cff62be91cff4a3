using GM_WAMessage;
using MelreFen;

namespace GM_WAVitalsService
{
  /// <summary>
  /// Clinician identity for ClinicianCmd_READ; the identifier starts empty.
  /// </summary>
  class ClinicianData:DataObjBase
  {
    public ClinicianData()
    {
      ExtStatus = ClinicianExtStatus.CLINICIANEXTSTATUS_NONE;
      Identifier = "";
      Method = ClinicianMethod.CLINICIANMETHOD_UNKNOWN;
      Mode = ClinicianMode.CLINICIANMODE_UNKNOWN;
      Source = ClinicianSource.CLINICIANSOURCE_UNKNOWN;
      Status = DataStatus.DATA_NOT_AVAIL;
      STime = new System.DateTime(1900, 1, 1);
    }

    public ClinicianExtStatus ExtStatus { get; set; }
    public string Identifier { get; set; }
    public ClinicianMethod Method { get; set; }
    public ClinicianMode Mode { get; set; }
    public ClinicianSource Source { get; set; }
    public DataStatus Status { get; set; }
    public System.DateTime STime { get; set; }

    public override string BuildXML(GM_WAStatusResult result)
    {
      string str = "";

      int iCommand = (int)GM_WAAPICommand.ClinicianCmd_READ;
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
