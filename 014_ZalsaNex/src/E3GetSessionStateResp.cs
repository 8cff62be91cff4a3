/*
 * Carries a reply that says whether a session is active and which image folder goes with it, and
 * converts it to and from three forms: a transport byte stream, a hand-built JSON string and an
 * XML document. Init fills the endpoints, status and payload before sending, and GetJSON and
 * GetXml then read those fields. InitFromJSON and InitfromXmlInternal write the fields back from
 * received data. The XML reader accepts only E3GetSessionStateRespCmd and otherwise resets to
 * Unknown endpoints with a Fail status.
 */
using System;
using System.Web;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3GetSessionStateResp : BaseMessage<E3GetSessionStateResp>
    {
        /// <summary>
        /// Starts at false in the constructor, so a reply that was never filled in reports no
        /// session.
        /// </summary>
        public bool _inSession;
        /// <summary>
        /// Starts as an empty string rather than null, so GetJSON and GetXml have text to write
        /// even before Init runs.
        /// </summary>
        public string _imageFolderPath;

        public E3GetSessionStateResp()
        {
            CommandId = CapSureRemoteCmd.E3GetSessionStateRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            _inSession = false;
            _imageFolderPath = "";
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId,bool inSession,string imageFolderPath)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;

            _inSession = inSession;
            _imageFolderPath = imageFolderPath;
        }
        // serialise the object into a byte array for transport
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        // serialise to JSON
        public string GetJSON()
        {
            // bool.ToString gives "True" or "False", and ToLower turns that into a JSON literal.
            // For example, status 0, in session and folder C:\img give
            // {"Result":0,"inSession":true,"imageFolderPath":"C:\\img"}, where
            // JavaScriptStringEncode doubles the backslash.
            return "{\"Result\":" + (int)StatusResultId + ",\"inSession\":" + _inSession.ToString().ToLower() + ",\"imageFolderPath\":\"" + HttpUtility.JavaScriptStringEncode(_imageFolderPath) + "\"}";
        }

        // deserialise from JSON
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool retVal = false;
            try
            {
                dynamic json = json_o;

                // Fields are set one by one, so if a later member is missing or has the wrong
                // type, the earlier fields keep their new values while the method returns false.
                StatusResultId = (CapSureRemoteCmdResult)json.Result;
                _inSession = (bool)json.inSession;
                _imageFolderPath = (string)json.imageFolderPath;

                retVal = true;
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        public override byte[] GetXml()
        {
            byte[] xmlbuff = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode root = null;
            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_INSESSION, _inSession);
                AddXmlElementLevel2(ref doc, ref root, X_PATH, _imageFolderPath);

                // Any exception while building or converting the document makes the method return
                // null instead of throwing.
                xmlbuff = XmlDocument2ByteArray(doc);
            }
            catch
            {
                xmlbuff = null;
            }

            return xmlbuff;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // CommandId already holds the received command here, and any other command goes to
                // the reset branch.
                if(CommandId== CapSureRemoteCmd.E3GetSessionStateRespCmd)
                {
                    int stateInt = GetXmlValueInt(abstracts, X_STATUS);
                    // Casting an int to the enum never throws, so a status number with no named
                    // member is kept as it is.
                    StatusResultId = (CapSureRemoteCmdResult)stateInt;
                    _inSession= GetXmlValueBool(abstracts, X_INSESSION);
                    _imageFolderPath = GetXmlValueString(abstracts, X_PATH);
                }
                else
                {
                    // unknown
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // unknown
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
