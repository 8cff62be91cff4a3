using GM_WAMessage;

namespace GM_WAVitalsService
{
  /// <summary>
  /// Reply for SDKCmd_CONNECT: whether the SDK connection is open after the attempt.
  /// </summary>
  class ConnectToSDKData:DataObjBase
  {
    public bool IsConnected { get; set; }

    public override string BuildXML(GM_WAStatusResult result)
    {
      string str = "";

      int iCommand = (int)GM_WAAPICommand.SDKCmd_CONNECT;
      int res = (int)result;

      str += BuildTag(Command_Tag, iCommand);
      str += BuildTag(Result_Tag, res);
      str += BuildTag(IsConnected_Tag, IsConnected);

      return str;
    }
  }
}
