/*
 * Carries a text string with an integer id and type between two endpoints. Init sets the three
 * fields and status NoStatus. GetXml writes command id, status, text, id and type as second-level
 * elements, returning null on any failure. InitfromXmlInternal reads those same elements back when
 * the command id is DynamicTextMsgCmd; any other command id, or an exception while reading, falls
 * back to Init with Unknown endpoints and Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZalsaNex
{
    /// <summary>
    /// Message defintion for DynamicTextMsg.
    /// </summary>
    [Serializable()]
    public class DynamicTextMsg : BaseMessage<DynamicTextMsg>
    {
        // Message fields
        public string _dynamicText;
        /// <summary>
        /// Id and type are plain ints that this class passes through without interpreting.
        /// </summary>
        public int _textId;
        public int _textType;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public DynamicTextMsg()
        {
            CommandId           = CapSureRemoteCmd.DynamicTextMsgCmd;
            SourceEndpoint      = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Text starts empty rather than null, and id and type start at zero.
            _dynamicText = "";
            _textId = 0;
            _textType = 0;
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string dynamicText, int textId, int textType)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            // Messages built through Init always carry NoStatus; the status is only read back on
            // parsing.
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
            this._dynamicText = dynamicText;
            this._textId = textId;
            this._textType = textType;
        }

        #endregion

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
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
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_DYNAMICTEXT, this._dynamicText);
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_TEXTID, this._textId);
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_TEXTTYPE, this._textType);
                returnStream = this.XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Null signals a failure to build the XML; no exception reaches the caller.
                returnStream = null;
            }

            return returnStream;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                // CommandId is stored even when it does not match; only a match fills the fields.
                if (this.CommandId == CapSureRemoteCmd.DynamicTextMsgCmd)
                {
                    // The status integer is cast without a range check, so unknown values pass
                    // through as unnamed enum values.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)status;
                    this._dynamicText = GetXmlValueString(abstracts, X_DYNAMICTEXT);
                    this._textId = GetXmlValueInt(abstracts, X_TEXTID);
                    // If a read throws, earlier fields already hold their new values when the
                    // fallback Init runs.
                    this._textType = GetXmlValueInt(abstracts, X_TEXTTYPE);
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception from the reads above ends here and turns the message into a Fail.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }

        #endregion

    }
}
