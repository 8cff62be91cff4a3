/*
 * Asks a destination to start or stop another application endpoint, naming the target endpoint,
 * the action and an optional argument string. The target in _appEndpoint is separate from the
 * Source and Destination routing fields. The JSON and XML forms both write the two enums as
 * integers and the arguments as text. The matching readers cast those integers back, so enum
 * values must mean the same thing on both sides. System.Web supplies the JSON string escaping.
 */
using System;
using System.Web;

namespace ZalsaNex
{
    [Serializable]
    public class StartStopEndpointReq : BaseMessage<StartStopEndpointReq>
    {
        public ApplicationEndpoint _appEndpoint;
        public EndpointStartStopAction _action;
        /// <summary>
        /// Free-form argument text, which defaults to empty when Init is called without it.
        /// </summary>
        public string _args;

        public StartStopEndpointReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.StartStopEndpointReqCmd;
            _appEndpoint = ApplicationEndpoint.Unknown;
            _action = EndpointStartStopAction.Unknown;
            _args = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            ApplicationEndpoint appEndpoint, EndpointStartStopAction action, string args = "") 
        {
            
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _appEndpoint = appEndpoint;
            _action = action;
            _args = args;
            // A new request carries no result, so the status is cleared to NoStatus.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public string GetJSON() 
        {
            int appEP = (int)_appEndpoint;
            int act = (int)_action;
            // The endpoint and action are bare integers; _args is escaped and placed in quotes.
            return "{\"AppEndpoint\":" + appEP + ",\"Action\":" + act + ",\"Args\":\"" + HttpUtility.JavaScriptStringEncode(_args) + "\"}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool json_success = false;
            // Values are cast from the dynamic object. If a member is missing or has the wrong
            // type, the cast throws and the method returns false, while fields set before that
            // point keep their new values.
            try
            {
                dynamic json = json_o;
                _appEndpoint = (ApplicationEndpoint)json.AppEndpoint;
                _action = (EndpointStartStopAction)json.Action;
                _args = (string)json.Args;
                json_success = true;
            }
            catch (Exception)
            {

            }

            return json_success;
        }


        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] rgchStream = null;
            System.Xml.XmlDocument obXmlDoc = null;
            System.Xml.XmlNode obRootNode = null;
            try
            {
                // initial template
                CreateInitialXml(ref obXmlDoc, ref obRootNode);
                AddXmlElementLevel2(ref obXmlDoc, ref obRootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref obXmlDoc, ref obRootNode, X_STATUS, StatusResultId2Str());
                // Enums are written as their integer values; for example, an action whose value is
                // 2 is stored as 2, and InitfromXmlInternal casts it back after GetXmlValueInt.
                AddXmlElementLevel2(ref obXmlDoc, ref obRootNode, X_ENDPOINT, (int)_appEndpoint);
                AddXmlElementLevel2(ref obXmlDoc, ref obRootNode, X_ACTION, (int)_action);
                // _args goes through InsureNotNull before it is added, and it does so again when
                // it is read back in InitfromXmlInternal.
                AddXmlElementLevel2(ref obXmlDoc, ref obRootNode, X_ARGS, InsureNotNull(_args));

                rgchStream = XmlDocument2ByteArray(obXmlDoc);
            }
            catch
            {
                rgchStream = null;
            }
            return rgchStream;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Unlike the ECG response reader, this has no inner try, so one bad element sends
                // the whole message to the Fail fallback below.
                if (CommandId == CapSureRemoteCmd.StartStopEndpointReqCmd)
                {

                    StatusResultId = (CapSureRemoteCmdResult)GetXmlValueInt(abstracts, X_STATUS);
                    _appEndpoint = (ApplicationEndpoint)GetXmlValueInt(abstracts, X_ENDPOINT);
                    _action = (EndpointStartStopAction)GetXmlValueInt(abstracts, X_ACTION);
                    _args = InsureNotNull(GetXmlValueString(abstracts, X_ARGS));
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }  // end of class StartStopEndpointReq


} // end of namespace
