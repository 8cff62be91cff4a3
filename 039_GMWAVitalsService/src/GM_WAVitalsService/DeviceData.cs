using GM_WAMessage;

namespace GM_WAVitalsService
{
  /// <summary>
  /// Device information for DeviceCmd_GET_INFO.
  /// </summary>
  class DeviceData:DataObjBase
  {
    public DeviceData()
    {
      DT = new System.DateTime(1900, 1, 1);
      DeviceGUID = "";
      ModelName = "";
      ModelNumber = "";
      RunTime = 0;
      SerialNumber = "";
    }

    public System.DateTime DT { get; set; }
    public string DeviceGUID { get; set; }
    public string ModelName { get; set; }
    public string ModelNumber { get; set; }
    public int RunTime { get; set; }
    public string SerialNumber { get; set; }

    public override string BuildXML(GM_WAStatusResult result)
    {
      string str = "";

      int iCommand = (int)GM_WAAPICommand.DeviceCmd_GET_INFO;
      int res = (int)result;

      str += BuildTag(Command_Tag, iCommand);
      str += BuildTag(Result_Tag, res);
      str += BuildTag(DT_Tag, DT);
      str += BuildTag(DeviceGUID_Tag, DeviceGUID);
      str += BuildTag(ModelName_Tag, ModelName);
      str += BuildTag(ModelNumber_Tag, ModelNumber);
      str += BuildTag(RunTime_Tag, RunTime);
      str += BuildTag(SerialNumber_Tag, SerialNumber);

      return str;
    }
  }
}
