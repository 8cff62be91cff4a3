/*
 * Carries a drawing style (font family, style, weight and size, pen thickness, brush color)
 * together with a text string between two application endpoints. Init fills the fields and sets
 * status NoStatus before sending. GetXml writes command id, status and the seven fields as
 * second-level elements, and InitfromXmlInternal reads the same element names back, so both
 * methods must change together when a field is added. A mismatched command id or any exception
 * during parsing falls back to Init with Unknown endpoints and Fail.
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
    public class DrawingStyleMsg : BaseMessage<DrawingStyleMsg>
    {
        // Message fields
        public string _fontFamily;
        /// <summary>
        /// Style, weight, size, pen thickness and brush color travel as plain ints; this class
        /// neither checks their range nor interprets them.
        /// </summary>
        public int _fontStyle;
        public int _fontWeight;
        public int _fontSize;
        public int _penThickness;
        public int _brushColor;
        public string _dynamicText;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public DrawingStyleMsg()
        {
            CommandId           = CapSureRemoteCmd.DrawingStyleMsgCmd;
            SourceEndpoint      = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Both strings start empty rather than null, and all ints start at zero.
            _fontFamily = "";
            _fontStyle = 0;
            _fontWeight = 0;
            _fontSize = 0;
            _penThickness = 0;
            _brushColor = 0;
            _dynamicText = "";
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint
                      , string fontFamily, int fontStyle, int fontWeight
                      , int fontSize, int penThickness, int brushColor, string dynamicText)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            // A style message built through Init always carries NoStatus; only a parsed message
            // can hold another status.
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;

            this._fontFamily = fontFamily;
            this._fontStyle = fontStyle ;
            this._fontWeight = fontWeight;
            this._fontSize = fontSize;
            this._penThickness = penThickness;
            this._brushColor = brushColor;
            this._dynamicText = dynamicText;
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
                // Each field gets its own element, in the same order as the fields are declared;
                // the element names must match those read in InitfromXmlInternal.
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_FONTFAMILY, this._fontFamily);
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_FONTSTYLE, this._fontStyle);
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_FONTWEIGHT, this._fontWeight);
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_FONTSIZE, this._fontSize);
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_PENTHICKNESS, this._penThickness);
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_BRUSHCOLOR, this._brushColor);
                this.AddXmlElementLevel2(ref xmlDoc, ref xmlNodeRoot, X_DYNAMICTEXT, this._dynamicText);
                returnStream = this.XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any exception while building the document makes the method return null instead
                // of throwing, so callers must test for null.
                returnStream = null;
            }

            return returnStream;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                // Only DrawingStyleMsgCmd fills the fields; CommandId keeps whatever command id
                // arrived, even on mismatch.
                if (this.CommandId == CapSureRemoteCmd.DrawingStyleMsgCmd)
                {
                    // The status integer is cast without a range check, so an unknown number
                    // becomes an enum value with no name.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)status;
                    this._fontFamily = GetXmlValueString(abstracts, X_FONTFAMILY);
                    this._fontStyle = GetXmlValueInt(abstracts, X_FONTSTYLE);
                    this._fontWeight = GetXmlValueInt(abstracts, X_FONTWEIGHT);
                    this._fontSize = GetXmlValueInt(abstracts, X_FONTSIZE);
                    this._penThickness = GetXmlValueInt(abstracts, X_PENTHICKNESS);
                    this._brushColor = GetXmlValueInt(abstracts, X_BRUSHCOLOR);
                    // If any of these reads throws, fields read earlier keep their new values and
                    // later ones keep their old values before the fallback Init runs.
                    this._dynamicText = GetXmlValueString(abstracts, X_DYNAMICTEXT);
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception from the reads above ends here, so a malformed message is marked
                // Fail instead of propagating.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
        #endregion
    }
}
