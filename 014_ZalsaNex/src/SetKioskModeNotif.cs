/*
 * Carries an on/off kiosk-mode state as a message with transport-byte, JSON and XML encodings.
 * Init sets the endpoints and the state and resets the status to NoStatus. The JSON pair uses the
 * lowercase key state. The XML form writes command id, status and state in that order.
 */
using ZalsaNex;
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable()]
    public class SetKioskModeNotif : BaseMessage<SetKioskModeNotif>
    {
        /// <summary>
        /// False until Init or a successful parse sets it.
        /// </summary>
        public bool _state;

        // Initialize with message-specific data members
        public SetKioskModeNotif()
        {
            CommandId = CapSureRemoteCmd.SetKioskModeNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _state = false;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            Boolean state)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._state = state;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override Byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }

        /// <summary>
        /// ToLower turns True into true, so the output is a JSON boolean, for example
        /// {"state":true}. InitFromJSON reads it back under the same key.
        /// </summary>
        public string GetJSON()
        {
            return
                "{" +
                    "\"state\":" + _state.ToString().ToLower() +
                    "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base return value is discarded, and only reading and casting json.state decides
            // the result. Any failure in that access returns false and leaves _state unchanged.
            base.InitFromJSON(json_o);
            bool bRet = false;
            try
            {
                dynamic json = (dynamic)json_o;
                _state = (bool)json.state;
                bRet = true;
            }
            catch (Exception e)
            {

            }

            return bRet;
        }

        /// <summary>
        /// Any exception while building the document returns null, so callers must handle a null
        /// result.
        /// </summary>
        public override Byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument xmlDoc = null;
            XmlNode element = null;
            try
            {
                CreateInitialXml(ref xmlDoc, ref element);
                AddXmlElementLevel2(ref xmlDoc, ref element, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref element, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref element, X_STATE, _state);
                ret = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd command)
        {
            try
            {
                // CommandId is set from the incoming command before the comparison, so a mismatch
                // keeps the received id.
                CommandId = command;
                if (CommandId == CapSureRemoteCmd.SetKioskModeNotifCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    _state = GetXmlValueBool(abstracts, X_STATE);
                }
                else
                {
                    // The argument is a CapSureRemoteCmdResult, so this call binds to another Init
                    // overload, not the Boolean one declared above.
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
