/*
 * Asks for a session folder to be deleted, naming it only by FolderName. Init sets the folder and
 * status NoStatus. GetXml writes the folder as the X_PATH element and InitfromXmlInternal reads it
 * back, while GetJSON and InitFromJSON carry it as an object with one key. A failed XML parse
 * falls back to Init with Unknown endpoints and Fail; a failed JSON parse returns false.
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
    public class E3DeleteSessionReq : BaseMessage<E3DeleteSessionReq>
    {
        // Message fields
        public string FolderName = "";

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public E3DeleteSessionReq()
        {
            this.CommandId = CapSureRemoteCmd.E3DeleteSessionReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            // The folder starts empty rather than null, so GetJSON on a fresh message yields
            // {"FolderName":""}.
            this.FolderName = "";
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string foldername)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.FolderName = foldername;
            // Requests built through Init always carry NoStatus.
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        #endregion

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// For example, the folder C:\x is sent as {"FolderName":"C:\\x"}.
        /// </summary>
        public string GetJSON()
        {
            // FolderName is escaped so that quotes, backslashes and control characters keep the
            // JSON valid.
            return "{\"FolderName\":\"" + HttpUtility.JavaScriptStringEncode(FolderName) + "\"}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base parse runs first and its result is ignored; only the read below decides the
            // return value.
            base.InitFromJSON(json_o);
            bool returnBool = false;

            try
            {
                dynamic json = json_o;
                // If this cast throws, the method returns false and FolderName keeps its old
                // value.
                this.FolderName = (string)json.FolderName;
                returnBool = true;
            }
            catch (Exception)
            {
            }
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
                // FolderName uses the X_PATH element, the same element name E3DeleteImageReq uses
                // for its folder.
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_PATH, this.FolderName);
                returnStream = this.XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Null marks a failure to build the XML; no exception reaches the caller.
                returnStream = null;
            }

            return returnStream;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                // CommandId is stored even on mismatch; only E3DeleteSessionReqCmd fills the
                // folder.
                if (this.CommandId == CapSureRemoteCmd.E3DeleteSessionReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    // The status integer is cast without a range check, so unknown values pass
                    // through as unnamed enum values.
                    this.StatusResultId = (CapSureRemoteCmdResult)status;
                    this.FolderName = GetXmlValueString(abstracts, X_PATH);
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception from the reads above ends here and marks the request Fail.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
        #endregion
    }
}
