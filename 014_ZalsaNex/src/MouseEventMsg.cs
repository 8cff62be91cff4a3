/*
 * Carries one mouse event: an integer flag and x and y coordinates, plus the inherited endpoints
 * and status. Init fills them, and GetTransportByteStream passes the object to the base
 * serializer. GetXml writes the command, status, flag and both coordinates, and
 * InitfromXmlInternal reads the same four values back when the command ID matches.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class MouseEventMsg : BaseMessage<MouseEventMsg>
    {
        /// <summary>
        /// Public fields for the event flag and coordinates; the code passes them through unchanged
        /// and applies no range check.
        /// </summary>
        public int _mouseEventFlag;
        public int _x;
        public int _y;

        /// <summary>
        /// Until Init or XML parsing fills them, the flag is zero and the point is (0, 0).
        /// </summary>
        public MouseEventMsg()
        {
            CommandId = CapSureRemoteCmd.MouseEventMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _mouseEventFlag = 0;
            _x = 0;
            _y = 0;
        }

        public void Init(
            ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint,
            int mouseEventFlag,
            int x,
            int y)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // The status is NoStatus after every Init; callers cannot choose it here.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            _mouseEventFlag = mouseEventFlag;
            _x = x;
            _y = y;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] xmlByteStream = null;
            System.Xml.XmlDocument myDocument = null;
            System.Xml.XmlNode root = null;
            try
            {
                CreateInitialXml(ref myDocument, ref root);
                AddXmlElementLevel2(ref myDocument, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref myDocument, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref myDocument, ref root, X_MOUSE_EVENT_FLAG, _mouseEventFlag);
                AddXmlElementLevel2(ref myDocument, ref root, X_MOUSE_X_COORD, _x);
                AddXmlElementLevel2(ref myDocument, ref root, X_MOUSE_Y_COORD, _y);

                xmlByteStream = XmlDocument2ByteArray(myDocument);
            }
            catch
            {
                xmlByteStream = null;
            }
            return xmlByteStream;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {

                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.MouseEventMsgCmd)
                {
                    // If any of these reads throws, the catch below falls back to Unknown
                    // endpoints and a Fail result.
                    int statusResult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResult;
                    _mouseEventFlag = GetXmlValueInt(abstracts, X_MOUSE_EVENT_FLAG);
                    _x = GetXmlValueInt(abstracts, X_MOUSE_X_COORD);
                    _y = GetXmlValueInt(abstracts, X_MOUSE_Y_COORD);
                }
                else
                {
                    // A command ID other than the mouse event takes the failure path without
                    // reading the flag or the coordinates.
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
