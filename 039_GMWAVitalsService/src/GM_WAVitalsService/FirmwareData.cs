/*
 * Carries a firmware description and version string and serializes them as four tagged elements:
 * the firmware-version command code, the result code, then the two strings.
 */
using GM_WAMessage;

namespace GM_WAVitalsService
{
  public class FirmwareData : DataObjBase
  {
    public FirmwareData()
    {
      // Empty defaults produce empty elements rather than missing ones.
      Description = "";
      Version = "";
    }

    public string Description { get; set; }
    public string Version { get; set; }

    public override string BuildXML(GM_WAStatusResult result)
    {
      string str = "";

      int iCommand = (int)GM_WAAPICommand.DeviceCmd_GET_FIRMWARE_VERSION;
      int res = (int)result;

      str += BuildTag(Command_Tag, iCommand);
      str += BuildTag(Result_Tag, res);
      str += BuildTag(Description_Tag, Description);
      str += BuildTag(Version_Tag, Version);

      return str;
    }
  }
}
