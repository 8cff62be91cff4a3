/*
 * Carries a device location string and serializes it as Command, Result and Location elements for
 * the get-location command; the location defaults to empty.
 */
using GM_WAMessage;
using MelreFen;

namespace GM_WAVitalsService
{
  public class LocationData : DataObjBase
  {

    public LocationData()
    {
      Location = "";
    }

    public string Location { get; set; }

    public override string BuildXML(GM_WAStatusResult result)
    {
      string str = "";

      int iCommand = (int)GM_WAAPICommand.DeviceCmd_GET_LOCATION;
      int res = (int)result;

      str += BuildTag(Command_Tag, iCommand);
      str += BuildTag(Result_Tag, res);
      str += BuildTag(Location_Tag, Location);

      return str;
    }
  }
}
