using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// This is the message to report events from the ClearSteth SDK
    /// </summary>
    [Serializable]
    public class ClearStethEventNotif : BaseMessage<ClearStethEventNotif>
    {

        /// <summary>
        /// These numbers travel in XML, so existing values must keep their numbers.
        /// </summary>
        public enum ClearStethEventCommand
        {
            NoCommand = 0,
            ConnectButtonStateChange = 1,
            InputDeviceListChange = 2,
            OutputDeviceListChange = 3,
            STARTED_LOCAL_CSS_PLAYBACK,
            STARTED_LOCAL_CSS_RECORD,
            STARTED_FARSIDE_CSS_PLAYBACK,
            STARTED_FARSIDE_CSS_RECORD,
            STOPPED_LOCAL_CSS_PLAYBACK,
            STOPPED_LOCAL_CSS_RECORD,
            STOPPED_FARSIDE_CSS_PLAYBACK,
            STOPPED_FARSIDE_CSS_RECORD,
        };


        public ClearStethEventCommand _Event;
        public string _Var1;
        public string _Var2;

        /// <summary>
        /// constructor for this class
        /// </summary>
        public ClearStethEventNotif() :
        base() //base Constructor()
        {
            CommandId = CapSureRemoteCmd.ClearStethEventNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _Event = ClearStethEventCommand.NoCommand;
            // Empty strings rather than null, because GetJSON escapes these with
            // Uri.EscapeDataString, which throws on null.
            _Var1 = ""; 
            _Var2 = "";
        }

        /// <summary>
        /// StatusResultId is not set here, so it keeps whatever the base constructor gave it.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ClearStethEventCommand Event, string Var1, string Var2)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._Event = Event;
            this._Var1 = Var1;
            this._Var2 = Var2;
        }


        /// <summary>
        /// method to be overridden so the respecting message class knows how to return it's value in the required data format
        /// </summary>
        /// <returns>the message data format id</returns>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// method to serialize message into JSON object string
        /// </summary>
        /// <returns>the string repesentation of this message in JSON format</returns>
        public string GetJSON()
        {
            // The event is written by its enum name, and Var1 and Var2 are percent-encoded. For
            // example, "a b" becomes "a%20b". A null Var1 or Var2 makes this throw.
            string strJson = "{\"Event\":\"" + _Event +
                "\",\"Var1\":\"" + Uri.EscapeDataString(_Var1) +
                "\",\"Var2\":\"" + Uri.EscapeDataString(_Var2) + "\"}";
            return strJson;
        }

        /// <summary>
        /// initializes from an JSON v1.0 
        /// </summary>
        /// <param name="json_o"></param>
        /// <returns></returns>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);  // this will set the Command Id, Message Version, andStatus, Source, 
            bool retStatus = false;
            try
            {
                dynamic internalPar = json_o;
                // The cast goes through the runtime binder. A value that cannot convert throws,
                // and the method returns false with the earlier fields already set.
                _Event = (ClearStethEventCommand)internalPar.Event;
                _Var1 = internalPar.Var1;
                _Var2 = internalPar.Var2;
                retStatus = true;
            }
            catch (Exception) { }

            return retStatus;
        }


        /// <summary>
        /// This method serializes this message to XML.
        /// </summary>
        /// <returns>XML in a byte array</returns>
        public override byte[] GetXml()
        {
            byte[] xmlData = null;
            XmlDocument doc = null;
            XmlNode root = null;
            try
            {
                this.CreateInitialXml(ref doc, ref root); // this will set the Command Id, StatusResultId
                // The event is written as its number in XML, unlike the name used in JSON.
                this.AddXmlElementLevel2(ref doc, ref root, X_EVENT, (int)_Event);
                this.AddXmlElementLevel2(ref doc, ref root, X_VAR1, _Var1);
                this.AddXmlElementLevel2(ref doc, ref root, X_VAR2, _Var2);

                xmlData = XmlDocument2ByteArray(doc);


            }
            catch
            {
                xmlData = null;
            }


            return xmlData;
        }


        /// <summary>
        /// this is an internal method to initialize this object from a XML message
        /// </summary>
        /// <param name="abstracts">the incoming XML element container</param>
        /// <param name="cmd">the command as found</param>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                if (this.CommandId == CapSureRemoteCmd.ClearStethEventNotifCmd)
                {
                    // this is not a real command we issued, so don't save that value
                    int statusNum = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)statusNum;

                    // The number is cast without checking it against ClearStethEventCommand. An
                    // undefined value such as 9 is kept as it is.
                    this._Event = (ClearStethEventCommand)GetXmlValueInt(abstracts, X_EVENT);
                    this._Var1 = GetXmlValueString(abstracts, X_VAR1);
                    this._Var2 = GetXmlValueString(abstracts, X_VAR2);
                }
                else
                {
                    // Any other command id resets the message to Unknown endpoints with a Fail
                    // status.
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }


            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
