/*
 * Holds one non-invasive blood pressure reading and serializes it for the NIBP read command. The
 * constructor gives every property a no-data default. A caller sets the values it has, and
 * BuildXML then emits a flat run of tagged elements through the DataObjBase helpers, with Command
 * and Result first.
 */
using GM_WAMessage;
using MelreFen;

namespace GM_WAVitalsService
{
  class BloodPressureData:DataObjBase
  {
    public BloodPressureData()
    {
      Diastolic = 0;
      ExtStatus =  NIBPExtStatus.NIBPEXTSTATUS_NONE;
      HR = 0;
      MAP = 0;
      Method = NIBPMethod.NIBPMETHOD_UNKNOWN;
      Mode = NIBPMode.NIBPMODE_UNKNOWN;
      Source = NIBPSource.NIBPSOURCE_UNKNOWN;
      // Status starts as not available and STime as 1 January 1900, so an object that was never
      // filled reads as empty rather than as a zero-pressure reading.
      Status = DataStatus.DATA_NOT_AVAIL;
      STime = new System.DateTime(1900, 1, 1);
      Systolic = 0;
      DisplayUnits = NIBPDisplayUnits.NIBP_KPA;
      MAPDisplay =  NIBPMAPDisplay.NIBP_DISABLE;

      ErrClassID = 0;
      ErrorCode = 0;
      ErrorText = "";
      Description = "";
    }
    public int Diastolic { get; set; }
    public NIBPExtStatus ExtStatus { get; set; }
    public int HR { get; set; }
    public int MAP { get; set; }
    public NIBPMethod Method { get; set; }
    public NIBPMode Mode { get; set; }
    public NIBPSource Source { get; set; }
    public DataStatus Status { get; set; }
    public System.DateTime STime { get; set; }
    public int Systolic { get; set; }
    public NIBPDisplayUnits DisplayUnits { get; set; }
    public NIBPMAPDisplay MAPDisplay { get; set; }
    public long ErrClassID { get; set; }
    public long ErrorCode { get; set; }
    public string ErrorText { get; set; }
    public string Description { get; set; }

    public override string BuildXML(GM_WAStatusResult result)
    {
      string str = "";

      // Command and Result go out as integer codes, while the enum properties below go out by name
      // through ToString.
      int iCommand = (int)GM_WAAPICommand.NIBPCmd_READ;
      int res = (int)result;

      str += BuildTag(Command_Tag, iCommand);
      str += BuildTag(Result_Tag, res);
      str += BuildTag(Diastolic_Tag, Diastolic);
      str += BuildTag(ExtStatus_Tag, ExtStatus.ToString());
      str += BuildTag(HR_Tag, HR);
      str += BuildTag(Map_Tag, MAP);
      str += BuildTag(Method_Tag, Method.ToString());
      str += BuildTag(Mode_Tag, Mode.ToString());
      str += BuildTag(Source_Tag, Source.ToString());
      str += BuildTag(Status_Tag, Status.ToString());
      // DateTime.ToString uses the current culture, so the format of the STime text depends on the
      // machine's regional settings.
      str += BuildTag(STime_Tag, STime.ToString());
      str += BuildTag(Systolic_Tag, Systolic);
      str += BuildTag(DisplayUnits_Tag, DisplayUnits.ToString());
      str += BuildTag(MAPDisplay_Tag, MAPDisplay.ToString());

      str += BuildTag(ErrClassID_Tag, ErrClassID);
      str += BuildTag(ErrorCode_Tag, ErrorCode);
      str += BuildTag(ErrorText_Tag, ErrorText);
      str += BuildTag(Description_Tag, Description);

      return str;
    }
  }
}
