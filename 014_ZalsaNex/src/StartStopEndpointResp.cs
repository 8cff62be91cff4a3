using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex;

namespace ZalsaNex
{
    [Serializable]
    public class StartStopEndpointResp : BaseMessage<StartStopEndpointResp>
    {
        /// <summary>
        /// Endpoint that the start or stop concerned. It stays Unknown until Init or one of the
        /// parse methods sets it.
        /// </summary>
        public ApplicationEndpoint _appEndpoint;
        public EndpointStartStopAction _action;
        /// <summary>
        /// Outcome of the start or stop. The constructor starts it at Error, so a response that is
        /// never filled in reads as failed.
        /// </summary>
        public EndpointStartStopStatus _startStopStatus;
 

        /// <summary>
        /// Fixes the command id and puts every other field at a default before any serialisation
        /// call can run.
        /// </summary>
        public StartStopEndpointResp()
        {
            CommandId = DraneRenRemoteCmd.StartStopEndpointRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _appEndpoint = ApplicationEndpoint.Unknown;
            _action = EndpointStartStopAction.Unknown;
            _startStopStatus = EndpointStartStopStatus.Error;
        }

        /// <summary>
        /// Sets the routing fields, the result and the three payload fields in one call. Nothing is
        /// checked, so undefined enum values are stored as given.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult statusResultId,
                         ApplicationEndpoint appEndpoint, EndpointStartStopAction action, EndpointStartStopStatus startStopStatus)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _appEndpoint = appEndpoint;
            _action = action;
            _startStopStatus = startStopStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            // Passes this instance to the base GetByteStream, which builds the transport bytes.
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Enums are written as integers, and Status is quoted while the other two are bare
            // numbers. For example, endpoint 2, action 1 and status 0 give
            // {"AppEndpoint":2,"Action":1,"Status":"0"}.
            string json = "{" + '"' + "AppEndpoint" + '"' + ":" + ((int)_appEndpoint) + "," +
                '"' + "Action" + '"' + ":" + ((int)_action) + "," +
                '"' + "Status" + '"' + ":" + '"' + ((int)_startStopStatus) + '"' + "}";

            return json;
        }

        public override bool InitFromJSON(Object json_o)
        {
            // The base fills its own fields first. Its return value is ignored, so the result here
            // depends only on the three reads below.
            base.InitFromJSON(json_o);

            bool result = false;

            try
            {
                // Members are resolved at run time. A missing member or an unconvertible value
                // throws and leaves result false, and any field assigned before the failure keeps
                // its new value.
                dynamic json = json_o;
                _appEndpoint = (ApplicationEndpoint)json.AppEndpoint;
                _action = (EndpointStartStopAction)json.Action;
                _startStopStatus = (EndpointStartStopStatus)json.Status;
                result = true;
            }
            catch (Exception)
            {      // invalid cast or null reference
                   
            }
            return result;
        }

        public override byte[] GetXml()
        {
            byte[] result = null;
            XmlDocument xmlDoc = null;
            XmlNode subNode = null;
            try
            {
                // Both arguments go by ref because this call creates the document and the parent
                // node for the level-2 elements.
                CreateInitialXml(ref xmlDoc, ref subNode);

                // The header elements come first, then the three payload fields as integers under
                // their own tags.
                AddXmlElementLevel2(ref xmlDoc, ref subNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref subNode, X_STATUS, StatusResultId2Str());

                // Add in the associated properties for this command
                AddXmlElementLevel2(ref xmlDoc, ref subNode, X_ENDPOINT, (int)_appEndpoint);
                AddXmlElementLevel2(ref xmlDoc, ref subNode, X_ACTION, (int)_action);
                AddXmlElementLevel2(ref xmlDoc, ref subNode, X_SSSTATUS, (int)_startStopStatus);

                result = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any exception while building yields null rather than a partial array, so callers
                // must check for null.
                result = null;
            }
            return result;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                // This is the incoming command match
                CommandId = cmd;
                // Only a matching command id reads the payload.
                if (CommandId == DraneRenRemoteCmd.StartStopEndpointRespCmd)
                {
                    // The value is read as an int and cast, so numbers outside the enum are kept
                    // as they are.
                    int resId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)resId;

                    _appEndpoint = (ApplicationEndpoint)GetXmlValueInt(abstracts, X_ENDPOINT);
                    _action = (EndpointStartStopAction)GetXmlValueInt(abstracts, X_ACTION);
                    _startStopStatus = (EndpointStartStopStatus)GetXmlValueInt(abstracts, X_SSSTATUS);
                }
                else
                {
                    // A non-matching id is recorded through the three-argument Init overload with
                    // Unknown endpoints and a Fail result.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A failed element read lands here, possibly after earlier elements were already
                // assigned.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }

    }
}
