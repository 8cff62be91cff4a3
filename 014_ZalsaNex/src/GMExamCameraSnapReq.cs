/*
 * Carries a request naming one camera between application endpoints, as a transport byte stream, a
 * one-field JSON object or an XML packet. The constructor and Init set the command id, endpoints
 * and camera, and GetXml writes command id, status and camera in that order, which
 * InitfromXmlInternal reads back by element name. InitFromJSON hands the object to the base class
 * first and then reads only the camera number.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ZalsaNex
{
    [Serializable]
    public class GMExamCameraSnapReq : BaseMessage<GMExamCameraSnapReq>
    {
        /// <summary>
        /// Held as the enum but sent as its integer value in both JSON and XML, so sender and
        /// receiver must agree on the enum numbering.
        /// </summary>
        public GMCameraEnum _gmCamera;

        public GMExamCameraSnapReq()
        {
            CommandId = CapSureRemoteCmd.GMExamCameraSnapReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            _gmCamera = GMCameraEnum.Unknown;
        }

        public void Init(
            ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            GMCameraEnum gmCamera)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _gmCamera = gmCamera;
            // Each Init resets the status to NoStatus, so an instance reused after a reply loses
            // any earlier result.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        private string GMCameraEnum2Str(GMCameraEnum gmCamera)
        {
            return ((int)gmCamera).ToString();
        }

        public string GetJSON()
        {
            int n = (int)_gmCamera;

            // Built by string concatenation; a camera whose integer value is 2 gives
            // {"gmCamera":2}.
            return "{\"gmCamera\":" + n + "}";
        }
        public override bool InitFromJSON(dynamic json_o)
        {
            // A base access cannot be dynamically dispatched in C#, so the dynamic argument is
            // cast to object to bind the base call statically; its return value is ignored.
            base.InitFromJSON((object)json_o);

            bool bRet = false;
            try
            {
                // A missing gmCamera member or a value that cannot become an integer throws here,
                // which leaves _gmCamera unchanged and makes the method return false.
                _gmCamera = (GMCameraEnum)json_o.gmCamera;

                bRet = true;
            }
            catch (Exception ex)
            {

            }
            return bRet;
        }

        public override byte[] GetXml()
        {
            byte[] xmlPacket = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);

                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref doc, ref rootNode, X_GMCAMERA, GMCameraEnum2Str(_gmCamera));

                xmlPacket = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any failure while building the document yields null rather than an exception, so
                // callers must check the result before sending.
                xmlPacket = null;
            }

            return xmlPacket;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GMExamCameraSnapReqCmd)
                {
                    int tmpInt = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)tmpInt;

                    try
                    {
                        // The inner catch means a missing or unreadable camera element only falls
                        // back to Unknown, while the status already read is kept.
                        _gmCamera = (GMCameraEnum)GetXmlValueInt(abstracts, X_GMCAMERA);
                    }
                    catch(Exception ex1)
                    {
                        _gmCamera = GMCameraEnum.Unknown;
                    }

                }
                else
                {
                    // A packet carrying a different command id is not read; the message is reset
                    // with Unknown endpoints and the Fail result.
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
