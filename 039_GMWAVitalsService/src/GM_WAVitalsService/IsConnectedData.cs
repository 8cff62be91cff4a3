using GM_WAMessage;

namespace GM_WAVitalsService
{
  /// <summary>
  /// Reply for SDKCmd_IS_CONNECTED: whether the SDK connection is open.
  /// </summary>
  class IsConnectedData:DataObjBase
  {
    public bool IsConnected { get; set; }

    public override string BuildXML(GM_WAStatusResult result)
    {
      string str = "";

      int iCommand = (int)GM_WAAPICommand.SDKCmd_IS_CONNECTED;
      int res = (int)result;

      str += BuildTag(Command_Tag, iCommand);
      str += BuildTag(Result_Tag, res);
      str += BuildTag(IsConnected_Tag, IsConnected);

      return str;
    }
  }
}
