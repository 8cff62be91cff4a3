using GM_WAMessage;
using MelreFen;

namespace GM_WAVitalsService
{
  /// <summary>
  /// Temperature reading for TempCmd_READ; the temperature is in kelvin as the SDK gives it.
  /// </summary>
  class TemperatureData:DataObjBase
  {
    public TemperatureData()
    {
      ExtStatus = TempExtStatus.TEMPEXTSTATUS_NONE;
      Method = TempMethod.TEMPMETHOD_UNKNOWN;
      Mode = TempMode.TEMPMODE_UNKNOWN;
      Source = TempModule.TEMPMOD_UNKNOWN;
      Status = DataStatus.DATA_NOT_AVAIL;
      STime = new System.DateTime(1900, 1, 1);
      Temperature = 0;
      ErrClassID = 0;
      ErrorCode = 0;
      ErrorText = "";
      Description = "";
    }

    public TempExtStatus ExtStatus { get; set; }
    public TempMethod Method { get; set; }
    public TempMode Mode { get; set; }
    public TempModule Source { get; set; }
    public DataStatus Status { get; set; }
    public System.DateTime STime { get; set; }
    public float Temperature { get; set; }
    public long ErrClassID { get; set; }
    public long ErrorCode { get; set; }
    public string ErrorText { get; set; }
    public string Description { get; set; }

    public override string BuildXML(GM_WAStatusResult result)
    {
      string str = "";

      int iCommand = (int)GM_WAAPICommand.TempCmd_READ;
      int res = (int)result;

      str += BuildTag(Command_Tag, iCommand);
      str += BuildTag(Result_Tag, res);
      str += BuildTag(ExtStatus_Tag, ExtStatus.ToString());
      str += BuildTag(Method_Tag, Method.ToString());
      str += BuildTag(Mode_Tag, Mode.ToString());
      str += BuildTag(Source_Tag, Source.ToString());
      str += BuildTag(Status_Tag, Status.ToString());
      str += BuildTag(STime_Tag, STime.ToString());
      str += BuildTag(Temperature_Tag, Temperature.ToString());
      str += BuildTag(ErrClassID_Tag, ErrClassID);
      str += BuildTag(ErrorCode_Tag, ErrorCode);
      str += BuildTag(ErrorText_Tag, ErrorText);
      str += BuildTag(Description_Tag, Description);

      return str;
    }
  }
}
