using GM_WAMessage;
using MelreFen;

namespace GM_WAVitalsService
{
  /// <summary>
  /// Height reading for HeightCmd_READ, with the height configuration; the height is in mm as the SDK gives it.
  /// </summary>
  class HeightData:DataObjBase
  {
    public HeightData()
    {
      ExtStatus = HeightExtStatus.HEIGHTEXTSTATUS_NONE;
      HEIGHT = 0;
      Method = HeightMethod.HEIGHTMETHOD_UNKNOWN;
      Mode = HeightMode.HEIGHTMODE_UNKNOWN;
      Source = HeightSource.HEIGHTSOURCE_UNKNOWN;
      Status = DataStatus.DATA_NOT_AVAIL;
      STime = new System.DateTime(1900, 1, 1);
      DisplayUnits = HeightDisplayUnits.UNITS_CENTIMETRES;
      Enabled = false;
      HeightDefault = 0;
      ManualHeight = false;
    }

    public HeightExtStatus ExtStatus { get; set; }
    public int HEIGHT { get; set; }
    public HeightMethod Method { get; set; }
    public HeightMode Mode { get; set; }
    public HeightSource Source { get; set; }
    public DataStatus Status { get; set; }
    public System.DateTime STime { get; set; }
    public HeightDisplayUnits DisplayUnits { get; set; }
    public bool Enabled { get; set; }
    public int HeightDefault { get; set; }
    public bool ManualHeight { get; set; }

    public override string BuildXML(GM_WAStatusResult result)
    {
      string str = "";

      int iCommand = (int)GM_WAAPICommand.HeightCmd_READ;
      int res = (int)result;

      str += BuildTag(Command_Tag, iCommand);
      str += BuildTag(Result_Tag, res);
      str += BuildTag(ExtStatus_Tag, ExtStatus.ToString());
      str += BuildTag(Height_Tag, HEIGHT);
      str += BuildTag(Method_Tag, Method.ToString());
      str += BuildTag(Mode_Tag, Mode.ToString());
      str += BuildTag(Source_Tag, Source.ToString());
      str += BuildTag(Status_Tag, Status.ToString());
      str += BuildTag(STime_Tag, STime.ToString());
      str += BuildTag(DisplayUnits_Tag, DisplayUnits.ToString());
      str += BuildTag(Enabled_Tag, Enabled);
      str += BuildTag(HeightDefault_Tag, HeightDefault);
      str += BuildTag(ManualHeight_Tag, ManualHeight);

      return str;
    }
  }
}
