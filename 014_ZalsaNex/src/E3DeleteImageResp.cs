/*
 * Replies to an image delete request with only a status result. The status travels either as an
 * XML status element or as the JSON object {"Result":n}, where n is the enum's integer value.
 * InitfromXmlInternal takes the status when the command id matches. Otherwise, or on any
 * exception, it falls back to Init with Unknown endpoints and Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZalsaNex
{
    /// <summary>
    /// Message defintion.
    /// </summary>
    [Serializable()]
    public class E3DeleteImageResp : BaseMessage<E3DeleteImageResp>
    {
        // Message fields
        // none 

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public E3DeleteImageResp()
        {
            CommandId           = CapSureRemoteCmd.E3DeleteImageRespCmd;
            SourceEndpoint      = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        #endregion

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The status is written as its underlying integer; for example, a status whose value
            // is 2 gives {"Result":2}.
            int CodeResult = (int)this.StatusResultId;
            return "{\"Result\":" + CodeResult + "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base parse runs first and its result is ignored; only the conversion below
            // decides the return value.
            base.InitFromJSON(json_o);
            bool returnBool = false;

            try
            {
                dynamic json = json_o;
                // Result is converted straight to the enum with no range check. If the conversion
                // throws, the method returns false and the status keeps its previous value.
                this.StatusResultId = (CapSureRemoteCmdResult)(json.Result);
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
                if (this.CommandId == CapSureRemoteCmd.E3DeleteImageRespCmd)
                {
                    // The status integer is cast without a range check, so unknown values pass
                    // through as unnamed enum values.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)status;
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception while reading the status ends here and marks the message Fail.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
        #endregion
    }
}
