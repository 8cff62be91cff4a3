/*
 * Carries one integer distance between application endpoints under the camera-distance command, as
 * JSON, as XML, or as a transport byte stream from the generic base. The XML writer stores the
 * value in the generic X_TAG1 element and the reader takes it back from that same element, so the
 * two must change together. A separate plain class holds four string properties describing a
 * camera.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class CameraDistanceMsg : BaseMessage<CameraDistanceMsg>
    {
        public int distance;
        /// <summary>
        /// Distance starts at -1, not 0, until Init or one of the readers sets it.
        /// </summary>
        public CameraDistanceMsg() : base()
        {
            CommandId = DraneRenRemoteCmd.CameraDistanceMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            distance = -1;
        }

        /// <summary>
        /// The status is always set to NoStatus here; callers cannot supply one.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, int _distance)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            distance = _distance;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        private string ChangeActionEnum2Str(ChangeActionEnum changeAction)
        {
            return ((int)changeAction).ToString();
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Writes only the distance, with no status, and InitFromJSON reads only that member.
        /// Example: a distance of 120 gives {"distance":120}.
        /// </summary>
        public string GetJSON()
        {
            /*
              "distance": int
            */

            return "{" +
                "\"distance\":" + distance +
                "}";
        }

        /// <summary>
        /// A missing or non-integer distance throws inside the try, so the method returns false and
        /// distance keeps its previous value.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool _bRet = false;

            try
            {
                distance = (int)json_o.distance;

                _bRet = true;
            }
            catch (Exception)
            {
            }

            return _bRet;
        }

        /// <summary>
        /// Writes the command and status, then the distance as X_TAG1. Any exception yields null
        /// instead of bytes.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] data = null;
            XmlDocument doc = null;
            XmlNode abstractsNode = null;
            try
            {
                // Create the initial node
                CreateInitialXml(ref doc, ref abstractsNode);

                // Append the command
                AddXmlElementLevel2(ref doc, ref abstractsNode, X_COMMAND_ID, CommandId2Str());
                // Append the result status
                AddXmlElementLevel2(ref doc, ref abstractsNode, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref doc, ref abstractsNode, X_TAG1, distance);

                data = XmlDocument2ByteArray(doc);
            }
            catch
            {
                data = null;
            }
            return data;
        }

        /// <summary>
        /// Reads the status and distance only when the command matches. A different command, or a
        /// failure while reading, resets the message through the three-argument Init with a Fail
        /// status.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == DraneRenRemoteCmd.CameraDistanceMsgCmd)
                {
                    int commandResult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)commandResult;
                    distance = GetXmlValueInt(abstracts, X_TAG1);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }

            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
    /// <summary>
    /// Plain property bag of four strings, with no behavior or validation.
    /// </summary>
    public class Camera
    {
        public string id { get; set; }
        public string label { get; set; }
        public string state { get; set; }
        public string type { get; set; }
    }
}
