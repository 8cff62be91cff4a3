/*
 * Holds one pulse oximetry reading (saturation and heart rate) plus module and error details, and
 * serializes it for the SpO2 read command. The defaults mark the reading as not available.
 * BuildXML emits the Command and Result codes, then every property in a fixed order, with enums by
 * name and numbers as integers.
 */
using GM_WAMessage;
using MelreFen;

namespace GM_WAVitalsService
{
  public class SpO2Data : DataObjBase
  {

    public SpO2Data()
    {
      ExtStatus = SpO2ExtStatus.SPO2EXTSTATUS_NONE;
      Method = SpO2Method.SPO2METHOD_UNKNOWN;
      Mode = SpO2Mode.SPO2MODE_UNKNOWN;
      Source = SpO2Module.SPO2SOURCE_UNKNOWN;
      Status = DataStatus.DATA_NOT_AVAIL;
      STime = new System.DateTime(1900, 1, 1);
      // Enabled and InstalledModule are not set here, so they keep the C# defaults: false, and the
      // enum member whose value is zero.
      HR = 0;
      Sat = 0;
      ErrClassID = 0;
      ErrorCode = 0;
      ErrorText = "";
      Description = "";
    }

    public SpO2ExtStatus ExtStatus { get; set; }
    public SpO2Method Method { get; set; }
    public SpO2Mode Mode { get; set; }
    public SpO2Module Source { get; set; }
    public DataStatus Status { get; set; }
    public System.DateTime STime { get; set; }
    public int HR { get; set; }
    public int Sat { get; set; }
    public bool Enabled { get; set; }
    public SpO2Module InstalledModule { get; set; }
    public long ErrClassID { get; set; }
    public long ErrorCode { get; set; }
    public string ErrorText { get; set; }
    public string Description { get; set; }

    public override string BuildXML(GM_WAStatusResult result)
    {
      string str = "";

      int iCommand = (int)GM_WAAPICommand.SpO2Cmd_READ;
      int res = (int)result;

      str += BuildTag(Command_Tag, iCommand);
      str += BuildTag(Result_Tag, res);
      str += BuildTag(ExtStatus_Tag, ExtStatus.ToString());
      str += BuildTag(Method_Tag, Method.ToString());
      str += BuildTag(Mode_Tag, Mode.ToString());
      str += BuildTag(Source_Tag, Source.ToString());
      str += BuildTag(Status_Tag, Status.ToString());
      str += BuildTag(STime_Tag, STime.ToString());
      str += BuildTag(HR_Tag, HR);
      str += BuildTag(Sat_Tag, Sat);
      // Written through the bool overload, giving True or False.
      str += BuildTag(Enabled_Tag, Enabled);
      // Source and InstalledModule share the SpO2Module type, so both print names from the same
      // enum.
      str += BuildTag(InstalledModule_Tag, InstalledModule.ToString());
      str += BuildTag(ErrClassID_Tag, ErrClassID);
      str += BuildTag(ErrorCode_Tag, ErrorCode);
      str += BuildTag(ErrorText_Tag, ErrorText);
      str += BuildTag(Description_Tag, Description);
      return str;
    }

  }
}
