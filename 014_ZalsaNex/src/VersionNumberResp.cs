/*
 * Answers a version-number request with an application name and a System.Version, under the
 * command id VersionNumberRespCmd. Init sets the endpoints, clears the status to NoStatus and
 * stores both values. The JSON pair carries them as AppName and Version strings, and the XML pair
 * carries them as command id, status, version and app-name elements. Both read paths parse the
 * version string with the Version constructor. A malformed string therefore makes JSON reading
 * return false and sends XML reading to the Unknown/Fail fallback.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class VersionNumberResp : BaseMessage<VersionNumberResp>
    {
        public string _appName;
        public Version _version;

        public VersionNumberResp()
            : base()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.VersionNumberRespCmd;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string appName, System.Version version)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            this._appName = appName;
            this._version = version;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            return "{\"AppName\":\"" + _appName + "\",\"Version\":\"" + _version.ToString() + "\"}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool retValue = false;

            try
            {
                dynamic d = json_o;
                // _appName is assigned before the version is parsed, so when parsing fails the
                // method returns false with the new name already stored.
                _appName = d.AppName;
                // The Version constructor needs at least major and minor parts: "1.2" parses,
                // while "1" or a non-string value throws and is caught.
                _version = new Version(d.Version);

                retValue = true;
            }
            catch (Exception ex)
            {

            }
            return retValue;
        }


        public override byte[] GetXml()
        {
            byte[] retValue = null;
            XmlDocument xmlDoc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref rootNode);


                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_VERSIONNUMBER, _version.ToString());
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_APPNAME, _appName);

                retValue = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                retValue = null;
            }
            return retValue;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.VersionNumberRespCmd)
                {
                    _appName = GetXmlValueString(abstracts, X_APPNAME);
                    // A version string that fails to parse throws before the status is read,
                    // landing in the catch fallback.
                    _version = new Version(GetXmlValueString(abstracts, X_VERSIONNUMBER));
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
