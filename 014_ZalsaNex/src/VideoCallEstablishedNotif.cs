/*
 * Notifies that a video call is established and carries one URL string, under the command id
 * VideoCallEstablishedNotifCmd. Init sets the endpoints, the URL and a NoStatus result. GetJSON
 * and InitFromJSON move the URL under the key URL. GetXml and InitfromXmlInternal store it in the
 * X_WEBSITE element beside command id and status. A failed JSON read returns false, a failed XML
 * build returns null, and a failed or mismatched XML read falls back to Unknown endpoints and
 * Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class VideoCallEstablishedNotif : BaseMessage<VideoCallEstablishedNotif>
    {
        public string URL;

        public VideoCallEstablishedNotif()
            : base()
        {
            CommandId = CapSureRemoteCmd.VideoCallEstablishedNotifCmd;
            // URL starts empty rather than null, so a notification built without Init still has a
            // string for GetJSON and GetXml.
            URL = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string url)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            URL = url;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            return "{\"URL\":\"" + URL + "\"}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool retValue = false;

            try
            {
                dynamic d = json_o;
                // If the string conversion of d.URL throws, URL keeps its old value and the method
                // returns false.
                URL = (string)d.URL;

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
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_WEBSITE, URL);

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

                if (CommandId == CapSureRemoteCmd.VideoCallEstablishedNotifCmd)
                {

                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    // The URL comes from the X_WEBSITE element, the same one GetXml writes, so the
                    // two methods must change together.
                    URL = GetXmlValueString(abstracts, X_WEBSITE);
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
