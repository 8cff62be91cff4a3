/*
 * Holds one weight reading with its acquisition details and display settings, and serializes it
 * for the weight read command. The constructor sets no-data defaults with pounds as the display
 * unit. BuildXML writes the Command and Result codes and then each property in a fixed order.
 */
using GM_WAMessage;
using MelreFen;


namespace GM_WAVitalsService
{
  class WeightData:DataObjBase
  {

    public WeightData()
    {
      ExtStatus = WeightExtStatus.WEIGHTEXTSTATUS_NONE;
      Method = WeightMethod.WEIGHTMETHOD_UNKNOWN;
      Mode = WeightMode.WEIGHTMODE_UNKNOWN;
      Source = WeightSource.WEIGHTSOURCE_UNKNOWN;
      Stabilization = false;
      Status = DataStatus.DATA_NOT_AVAIL;
      STime = new System.DateTime(1900, 1, 1);
      // WEIGHT and WeightDefault are plain integers; the code attaches no unit or scale to them,
      // and the unit appears only in the DisplayUnits tag.
      WEIGHT = 0;
      DisplayUnits = WeightDisplayUnits.UNITS_LBS;
      Enabled = false;
      ManualWeight = false;
      WeightDefault = 0;
    }

    public WeightExtStatus ExtStatus { get; set; }
    public WeightMethod Method { get; set; }
    public WeightMode Mode { get; set; }
    public WeightSource Source { get; set; }
    public bool Stabilization { get; set; }
    public DataStatus Status { get; set; }
    public System.DateTime STime { get; set; }
    public int WEIGHT { get; set; }
    public WeightDisplayUnits DisplayUnits { get; set; }
    public bool Enabled { get; set; }
    public bool ManualWeight { get; set; }
    public int WeightDefault { get; set; }

    public override string BuildXML(GM_WAStatusResult result)
    {
      string str = "";
      int iCommand = (int)GM_WAAPICommand.WeightCmd_READ;
      int res = (int)result;

      str += BuildTag(Command_Tag, iCommand);
      str += BuildTag(Result_Tag, res);
      str += BuildTag(ExtStatus_Tag, ExtStatus.ToString());
      str += BuildTag(Method_Tag, Method.ToString());
      str += BuildTag(Mode_Tag, Mode.ToString());
      str += BuildTag(Source_Tag, Source.ToString());
      // Stabilization, Enabled and ManualWeight go through the bool overload and print as True or
      // False.
      str += BuildTag(Stabilization_Tag, Stabilization);
      str += BuildTag(Status_Tag, Status.ToString());
      str += BuildTag(STime_Tag, STime.ToString());
      // The WEIGHT property is written under the Weight tag name.
      str += BuildTag(Weight_Tag, WEIGHT);
      str += BuildTag(DisplayUnits_Tag, DisplayUnits.ToString());
      str += BuildTag(Enabled_Tag, Enabled);
      str += BuildTag(ManualWeight_Tag, ManualWeight);
      str += BuildTag(WeightDefault_Tag, WeightDefault);

      return str;
    }

  }
}
