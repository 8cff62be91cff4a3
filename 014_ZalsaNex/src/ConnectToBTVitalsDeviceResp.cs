/*
 * Holds the response to a request to connect to a Bluetooth vitals device: a connected flag, the
 * device address and ID, hardware and software revisions, and a battery level. The same fields are
 * carried in three encodings: a binary transport stream from the base class, a hand-built JSON
 * string with a matching JSON reader, and an XML document written and read through base-class
 * helpers. The constructor sets defaults, and Init fills every field in one call.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
namespace ZalsaNex
{
  [Serializable]
  public class ConnectToBTVitalsDeviceResp : BaseMessage<ConnectToBTVitalsDeviceResp>
  {
    public bool _status;

    public string _deviceAddress;
    public string _deviceID;

    public string _hwRev;
    public string _swRev;

    public int _batteryLevel;

    public ConnectToBTVitalsDeviceResp()
      : base()
    {
      this.CommandId = CapSureRemoteCmd.ConnectToBTVitalsDeviceRespCmd;
      this.SourceEndpoint = ApplicationEndpoint.Unknown;
      this.DestinationEndpoint = ApplicationEndpoint.Unknown;
      _status = false;
      _deviceAddress = "";
      _deviceID = "";
      _hwRev = "";
      _swRev = "";
      // The battery level stays at -1 until Init, JSON or XML supplies a value.
      _batteryLevel = -1;
    }
    public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId,
     bool status,
     string deviceAddress,
     string deviceID,
     string hwRev,
     string swRev,
     int batteryLevel )
    {
      this.SourceEndpoint = sourceEndpoint;
      this.DestinationEndpoint = destinationEndpoint;
      this.StatusResultId = statusResultId;
      _status = status;
      _deviceAddress = deviceAddress;
      _deviceID = deviceID;
      _hwRev = hwRev;
      _swRev = swRev;
      _batteryLevel = batteryLevel;
      
    }

    public override byte[] GetTransportByteStream()
    {
      return GetByteStream(this);
    }

    public string GetJSON()
    {

      // Doubled braces produce literal braces. The status is lowercased so it becomes a JSON true
      // or false literal. String fields are percent-escaped, so quotes cannot break the JSON; for
      // example "AA:BB" becomes "AA%3ABB".
      return String.Format(
        @"{{" +
          @"""status"":{0}," +
          @"""deviceAddress"":""{1}""," +
          @"""deviceID"":""{2}""," +
          @"""hwRev"":""{3}""," +
          @"""swRev"":""{4}""," +
          @"""batteryLevel"":{5}" +
        @"}}",
           _status.ToString().ToLower(),
          Uri.EscapeDataString( _deviceAddress),
          Uri.EscapeDataString(_deviceID),
          Uri.EscapeDataString(_hwRev),
          Uri.EscapeDataString(_swRev),
          _batteryLevel
            );
    }

    public override bool InitFromJSON(dynamic json_o)
    {
      // The base class reads the shared fields first. Casting to object makes this call bind
      // statically rather than through dynamic dispatch.
      base.InitFromJSON((object)json_o);
      bool ret = false;
      // A missing or mistyped member throws and the method returns false. Fields assigned before
      // the failing member keep their new values.
      try
      {
        this._status = (bool)(json_o.status);
        // Unescaping reverses the percent-encoding applied in GetJSON.
        this._deviceAddress =   Uri.UnescapeDataString( (string)json_o.deviceAddress);
        this._deviceID =  Uri.UnescapeDataString( (string)json_o.deviceID);
        this._hwRev =   Uri.UnescapeDataString( (string)json_o.hwRev);
        this._swRev = Uri.UnescapeDataString( (string)json_o.swRev);
        this._batteryLevel = (int)(json_o.batteryLevel);

        ret = true;
      }
      catch (Exception)
      {

      }
      return ret;

    }
    public override byte[] GetXml()
    {
      byte[] byteArrayXml = null;
      System.Xml.XmlDocument rootXmlDoc = null;
      System.Xml.XmlNode lCmdNode = null;
      try
      {

        CreateInitialXml(ref rootXmlDoc, ref lCmdNode);
        AddXmlElementLevel2(ref rootXmlDoc, ref lCmdNode, X_COMMAND_ID, this.CommandId2Str());
        AddXmlElementLevel2(ref rootXmlDoc, ref lCmdNode, X_STATUS, this.StatusResultId2Str());
        // Here the status is written as "True" or "False", which differs from the lowercase form
        // used in the JSON.
        AddXmlElementLevel2(ref rootXmlDoc, ref lCmdNode, X_BT_DEVICE_STATUS, _status.ToString());
        AddXmlElementLevel2(ref rootXmlDoc, ref lCmdNode, X_BT_DEVICE_ADDRESS, _deviceAddress);
        AddXmlElementLevel2(ref rootXmlDoc, ref lCmdNode, X_BT_DEVICE_ID , _deviceID);
        AddXmlElementLevel2(ref rootXmlDoc, ref lCmdNode, X_BT_DEVICE_HW_REV, _hwRev);
        AddXmlElementLevel2(ref rootXmlDoc, ref lCmdNode, X_BT_DEVICE_SW_REV, _swRev);
        AddXmlElementLevel2(ref rootXmlDoc, ref lCmdNode, X_BT_DEVICE_BATTERY_LEVEL, _batteryLevel);
     



        // Any exception while building the XML returns null instead of a partial document.
        byteArrayXml = XmlDocument2ByteArray(rootXmlDoc);

      }
      catch
      {
        byteArrayXml = null;
      }

      return byteArrayXml;
    }

    protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
    {
      try
      {
        this.CommandId = cmd;
        // Fields are parsed only when the command matches this response type. Any other command
        // resets the message to Fail through the three-argument Init.
        if (CommandId == CapSureRemoteCmd.ConnectToBTVitalsDeviceRespCmd)
        {
          var itemStatus = GetXmlValueInt(abstracts, X_STATUS);

          // The integer is cast to the result enum without a range check, so any number is
          // accepted.
          this.StatusResultId = (CapSureRemoteCmdResult)itemStatus;

          _status = GetXmlValueBool(abstracts, X_BT_DEVICE_STATUS);
          _deviceAddress = GetXmlValueString(abstracts, X_BT_DEVICE_ADDRESS);
          _deviceID = GetXmlValueString(abstracts, X_BT_DEVICE_ID);
          _hwRev = GetXmlValueString(abstracts, X_BT_DEVICE_HW_REV);
          _swRev = GetXmlValueString(abstracts, X_BT_DEVICE_SW_REV);
          _batteryLevel = GetXmlValueInt(abstracts, X_BT_DEVICE_BATTERY_LEVEL);


        }
        else
        {
          Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
        }
      }
      catch
      {
        // A parse error also marks the message Fail, but fields read before the error keep their
        // values.
        Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
      }

    }
   
  }
}
