/*
 * Defines the log message carrying a log id, an event type and free text between endpoints. Init
 * fills all three fields and marks the status NoStatus. The same data travels as JSON through
 * GetJSON and InitFromJSON, or as XML through GetXml and InitfromXmlInternal. In both forms the
 * two enums travel as their integer values. Decoding an XML message with another command id, or
 * one that throws during parsing, resets the message to Unknown endpoints with a Fail status.
 */
using System;
using System.Web;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class SendLogMsg : BaseMessage<SendLogMsg>
    {
        /// <summary>
        /// Defaults to LogType.Unknown; it travels as its integer value in both JSON and XML.
        /// </summary>
        public LogType id;
        public EventLogType type;
        /// <summary>
        /// Starts as an empty string; Init and the decoders can replace it with any value they
        /// receive.
        /// </summary>
        public string message;
        
        public SendLogMsg()
            : base()
        {
            this.CommandId = CapSureRemoteCmd.SendLogMsgCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this.id = LogType.Unknown;
            this.type = EventLogType.Unknown;
            this.message = "";
        }

        /// <summary>
        /// A log message never carries a result, so the status is always reset to NoStatus here.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, LogType _id, EventLogType _type, string _message)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
            this.id = _id;
            this.type = _type;
            this.message = _message;
            
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        /// <summary>
        /// The message is escaped and placed between quotes. Example: id 2, type 1, message "ok" gives
        /// {"id":2,"type":1,"message":"ok"}.
        /// </summary>
        public string GetJSON()
        {
            // Casting to int makes the JSON carry the numeric enum values, which InitFromJSON
            // casts straight back.
            int _id = (int)this.id;
            int _type = (int)this.type;

            return "{\"id\":"+ _id + ",\"type\":" + _type + ",\"message\":\""+  HttpUtility.JavaScriptStringEncode(this.message) + "\"}";
        }
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool bStatus = false;
            try
            {
                // The fields are assigned one by one, so if id is present but type is missing, id
                // is updated, type and message keep their old values, and false is returned.
                this.id = (LogType)((dynamic)json_o).id;
                this.type = (EventLogType)((dynamic)json_o).type;
                // The text is taken as the parser delivers it; no extra unescaping is done here to
                // undo JavaScriptStringEncode.
                this.message = (string)((dynamic)json_o).message;

                bStatus = true;
            }
            catch (Exception)
            {
            }
            return bStatus;
        }
        /// <summary>
        /// Returns the numeric value as text, so a member whose value is 4 gives "4".
        /// </summary>
        private string AutoLogoffReason2Str(AutoLogoffReasonEnum reason)
        {
            return ((int)reason).ToString();
        }
        public override byte[] GetXml()
        {
            byte[] streamBytes;
            XmlDocument xmlDoc = null;
            XmlNode xmlRoot = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlRoot);
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_STATUS, StatusResultId2Str());
                // The id and type are written as integers, and the message as plain text.
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_IDENTIFIER, (int)id);
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_TYPE, (int)type);
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_MESSAGE, message);

                streamBytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch (Exception )
            {
                streamBytes = null;
            }
            return streamBytes;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                if(this.CommandId == CapSureRemoteCmd.SendLogMsgCmd)
                {
                    int tempint = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)tempint;
                    // The fields are read in the order GetXml writes them, and each integer is
                    // cast back to its enum without a range check.
                    this.id = (LogType)GetXmlValueInt(abstracts, X_IDENTIFIER);
                    this.type = (EventLogType)GetXmlValueInt(abstracts, X_TYPE);
                    this.message = GetXmlValueString(abstracts, X_MESSAGE);
                }
                else
                {
                    // Resolves to an inherited three-argument Init, since this class's own Init
                    // takes five arguments.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch (Exception)
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
