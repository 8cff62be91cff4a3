/*
 * Defines the request and reply for saving a configuration file, each derived from the generic
 * BaseMessage and able to produce a transport byte stream, JSON and XML. SaveConfigReq carries a
 * file name and the file contents as text, and SaveConfigResp carries only the result status. Each
 * fills its fields from XML only when the given command id is its own. On a wrong command id or an
 * exception it calls Init with Unknown endpoints and a Fail result, while JSON parsing reports
 * failure by returning false.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// Request to store a configuration file, with its contents held as a string rather than bytes.
    /// </summary>
    [Serializable]
    public class SaveConfigReq : BaseMessage<SaveConfigReq>
    {
        public SaveConfigReq()
        {
            CommandId = DraneRenRemoteCmd.SaveConfigReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Both fields start as empty strings rather than null.
            fileName = "";
            fileData = "";
        }

        /// <summary>
        /// Sets only the endpoints and file fields; StatusResultId is left as it was.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string fn, string fd)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            fileName = fn;
            fileData = fd;
        }

        #region properties
        public string fileName;
        public string fileData;
        #endregion //properties

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        /// <summary>
        /// Both values are written into the JSON text as escaped JSON strings.
        /// </summary>
        public string GetJSON()
        {
            string retVal = "{" +
                "\"fileName\":\"" + HttpUtility.JavaScriptStringEncode(fileName) + "\"," +
                "\"fileData\":\"" + HttpUtility.JavaScriptStringEncode(fileData) + "\"" +
                "}";
            return retVal;
        }

        /// <summary>
        /// Base fields are read first. If fileName converts but the fileData cast then throws, the
        /// method returns false with fileName already replaced and fileData unchanged.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool retval = false;
            try
            {
                fileName = (string)json_o.fileName;
                fileData = (string)json_o.fileData;
                retval = true;
            }
            catch (Exception)
            {
            }
            return retval;
        }
        #region xmlmsgs

        /// <summary>
        /// fileData goes under X_BYTES, the same element InitfromXmlInternal reads it back from;
        /// null is returned if building fails.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] retVal = null;
            XmlDocument xdoc = null;
            XmlNode xmlAbst = null;
            try
            {
                CreateInitialXml(ref xdoc, ref xmlAbst);
                AddXmlElementLevel2(ref xdoc, ref xmlAbst, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xdoc, ref xmlAbst, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xdoc, ref xmlAbst, X_FILENAME, fileName);
                AddXmlElementLevel2(ref xdoc, ref xmlAbst, X_BYTES, fileData);
                retVal = XmlDocument2ByteArray(xdoc);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // The status and both file fields are read only when the command id handed in is
                // this type's own; a missing element throws into the catch below.
                if (CommandId == DraneRenRemoteCmd.SaveConfigReqCmd)
                {
                    int result = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)(result);
                    fileName = GetXmlValueString(abstracts, X_FILENAME);
                    fileData = GetXmlValueString(abstracts, X_BYTES);
                }
                else
                {
                    Init(
                        ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(
                    ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown,
                    DraneRenRemoteCmdResult.Fail);
            }
        }
        #endregion //xmlmsgs
    }

    /// <summary>
    /// Reply to SaveConfigReq reporting only whether the save succeeded, through StatusResultId.
    /// </summary>
    [Serializable]
    public class SaveConfigResp : BaseMessage<SaveConfigResp>
    {
        public SaveConfigResp()
        {
            CommandId = DraneRenRemoteCmd.SaveConfigRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(
            ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint,
            DraneRenRemoteCmdResult statusResultId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public string GetJSON()
        {
            int st = (int)StatusResultId;
            // Only the numeric status is written; a status whose underlying value is 0 gives
            // {"Result":0}.
            string retVal = "{" +
                "\"Result\":" + st +
                "}";
            return retVal;
        }
        /// <summary>
        /// Base fields are read first, then Result is cast to the enum. Returns false if Result is
        /// missing or not convertible, leaving the previous status in place.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool retval = false;
            try
            {
                StatusResultId = (DraneRenRemoteCmdResult)(json_o.Result);
                retval = true;
            }
            catch (Exception)
            {
            }
            return retval;
        }
        #region xmlmsgs

        /// <summary>
        /// Only command id and status are written, since the reply has no other fields; null on any
        /// failure.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] retVal = null;
            XmlDocument xdoc = null;
            XmlNode xmlAbst = null;
            try
            {
                CreateInitialXml(ref xdoc, ref xmlAbst);
                AddXmlElementLevel2(ref xdoc, ref xmlAbst, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xdoc, ref xmlAbst, X_STATUS, StatusResultId2Str());
                retVal = XmlDocument2ByteArray(xdoc);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // The status is read only for this type's own command id. Any other id, or a
                // missing or non-integer status element, ends in a Fail reset.
                if (CommandId == DraneRenRemoteCmd.SaveConfigRespCmd)
                {
                    int result = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)(result);
                }
                else
                {
                    Init(
                        ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(
                    ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown,
                    DraneRenRemoteCmdResult.Fail);
            }
        }

        #endregion //xmlmsgs
    }
}
