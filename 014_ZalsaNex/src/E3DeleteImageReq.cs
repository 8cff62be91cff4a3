/*
 * Asks for an image to be deleted, identified by a folder name, a UID and an optional file name,
 * and carries these in XML or JSON. Init fills the fields and sets status NoStatus; the file name
 * defaults to empty. GetXml and InitfromXmlInternal map FolderName, UID and FileName to the
 * X_PATH, X_IDENTIFIER and X_SHORTNAME elements, while GetJSON and InitFromJSON use the field
 * names as keys. A failed XML parse falls back to Init with Unknown endpoints and Fail; a failed
 * JSON parse just returns false.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZalsaNex
{
    /// <summary>
    /// Message defintion.
    /// </summary>
    [Serializable()]
    public class E3DeleteImageReq : BaseMessage<E3DeleteImageReq>
    {
        // Message fields
        public string FolderName = "";   
        /// <summary>
        /// All three fields start empty through their initializers, so a fresh message never
        /// serializes nulls from them.
        /// </summary>
        public string UID = "";
        public string FileName = "";

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public E3DeleteImageReq()
        {
            CommandId = CapSureRemoteCmd.E3DeleteImageReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // FileName is not reset here; its field initializer has already made it empty.
            FolderName = "";
            UID = "";
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string foldername, string uid, string filename="")
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.FolderName = foldername;
            this.UID = uid;
            // An omitted filename argument stores an empty string, which GetJSON and GetXml then
            // send as an empty value.
            this.FileName = filename;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }
        #endregion

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The JSON is built by string concatenation in a fixed key order; for example, FolderName
        /// a"b becomes "FolderName":"a\"b".
        /// </summary>
        public string GetJSON()
        {
            // Values are JSON-escaped before concatenation.
            return "{\"FolderName\":\"" + HttpUtility.JavaScriptStringEncode(FolderName) + "\",\"UID\":\"" + HttpUtility.JavaScriptStringEncode(UID) + "\",\"FileName\":\"" + HttpUtility.JavaScriptStringEncode(FileName) + "\"}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base parse runs first and its result is ignored; only the reads below decide the
            // return value.
            base.InitFromJSON(json_o);
            bool returnBool = false;

            try
            {
                dynamic json = json_o;
                this.FolderName = (string)json.FolderName;
                this.UID = (string)json.UID;
                // FileName is optional: if reading it throws, it becomes empty and the parse still
                // succeeds.
                try
                {
                    this.FileName = (string)json.FileName;
                }
                catch
                {
                    this.FileName = "";
                }
                returnBool = true;
            }
            catch (Exception)
            {
            }
            // False means FolderName or UID could not be read. If UID failed, FolderName already
            // holds its new value.
            return returnBool;
        }

        #region Xml

        public override byte[] GetXml()
        {
            byte[] returnStream = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlNodeRoot = null;

            try
            {
                this.CreateInitialXml(ref xmlDoc, ref xmlNodeRoot);
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_COMMAND_ID, this.CommandId2Str());
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_STATUS, this.StatusResultId2Str());
                // The parse below must read the same element names in this mapping: FolderName as
                // X_PATH, UID as X_IDENTIFIER, FileName as X_SHORTNAME.
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_PATH, this.FolderName);
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_IDENTIFIER, this.UID);
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_SHORTNAME, this.FileName);
                returnStream = this.XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Null marks a failure to build the XML; no exception reaches the caller.
                returnStream = null;
            }

            return returnStream;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                // CommandId is stored even on mismatch; only E3DeleteImageReqCmd fills the fields.
                if (this.CommandId == CapSureRemoteCmd.E3DeleteImageReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)status;
                    this.FolderName = GetXmlValueString(abstracts, X_PATH);
                    this.UID = GetXmlValueString(abstracts, X_IDENTIFIER);
                    // Unlike the JSON path, an exception on FileName here fails the whole parse
                    // and triggers the fallback Init.
                    this.FileName = GetXmlValueString(abstracts, X_SHORTNAME);
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
        #endregion
    }
}
