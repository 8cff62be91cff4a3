/*
 * Defines six message classes, each deriving from BaseMessage with itself as the type argument and
 * following one pattern. The constructor fixes the CommandId and leaves both endpoints Unknown.
 * Init fills in the endpoints and any payload and resets the status to NoStatus. GetXml writes the
 * command id plus any status and payload through inherited helpers, and InitfromXmlInternal reads
 * the same element names back once the dispatched command matches. Four of the classes also offer
 * GetJSON and InitFromJSON, and every class sends its transport bytes through GetByteStream(this).
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    #region ReleaseControlOfExamCamera
    /// <summary>
    /// Carries no payload, and its XML holds only the command id with no status element, so reading
    /// it back sets nothing but CommandId.
    /// </summary>
    [Serializable()]
    public class ReleaseControlOfExamCameraReq : BaseMessage<ReleaseControlOfExamCameraReq>
    {
        /// <summary>
        /// constructor()
        /// </summary>
        /// 

        public ReleaseControlOfExamCameraReq()
        {
            // The command id is set here, so a new instance already serializes as this command
            // before Init is called.
            CommandId = CapSureRemoteCmd.ReleaseControlOfExamCameraReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            // Resetting to NoStatus means a reused instance that was earlier marked Fail starts
            // clean again.
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The message has no fields, so its JSON form is always an empty object; this method is
        /// not an override.
        /// </summary>
        public string GetJSON()
        {
            return "{}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base call runs outside the try, so only an exception it throws can escape; the
            // try body cannot throw, so this method otherwise returns true whatever json_o holds.
            base.InitFromJSON(json_o);
            bool successB = false;

            try
            {

                successB = true;
            }

            catch (Exception)
            {

            }
            return successB;
        }

        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            // Any exception from the XML helpers is swallowed and turned into a null result rather
            // than a partial array, so callers must check for null.
            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, this.CommandId2Str());

                bytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bytes = null;
            }
            return bytes;
        }

        override protected void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            // Debug.Assert is compiled only into debug builds, and this class never reads
            // abstracts, so a null value goes unnoticed in release builds.
            Debug.Assert(abstracts != null);

            try
            {
                // CommandId is assigned from cmd before the check, so the comparison below tests
                // the command the caller dispatched.
                this.CommandId = cmd;
                Debug.Assert(this.CommandId == CapSureRemoteCmd.ReleaseControlOfExamCameraReqCmd);

                // The assert above is skipped in release builds, and this check is what handles a
                // mismatch there. The class's own Init takes two arguments, so the three-argument
                // call binds to the inherited overload and passes Fail.
                if (this.CommandId != CapSureRemoteCmd.ReleaseControlOfExamCameraReqCmd)
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
    #endregion

    #region SetClearStethMuteNotif
    /// <summary>
    /// A notification carrying one Boolean. Unlike the camera request, it writes and reads the
    /// status result alongside the value, in both XML and JSON.
    /// </summary>
    [Serializable()]
    public class SetClearStethMuteNotif : BaseMessage<SetClearStethMuteNotif>
    {
       
        /// <summary>
        /// Public payload field. It defaults to false and is written under the X_VALUE element.
        /// </summary>
        public Boolean _value;

        /// <summary>
        /// constructor()
        /// </summary>
        /// 

        public SetClearStethMuteNotif()
        {
            CommandId = CapSureRemoteCmd.SetClearStethMuteNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            _value = false;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, Boolean Value)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
            _value = Value;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Boolean.ToString gives "True" or "False", and ToLower turns that into a JSON
            // literal, so true yields {"value":true}. The doubled braces are escapes in the
            // interpolated string.
            return $"{{\"value\":{_value.ToString().ToLower()}}}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool successB = false;

            try
            {
                // The member is resolved at run time through dynamic. If json_o has no value
                // member or it cannot be cast to Boolean, the exception is caught, false is
                // returned, and _value keeps its earlier content.
                _value = (Boolean)((dynamic)json_o).value;
                successB = true;
            }

            catch (Exception)
            {

            }
            return successB;
        }

        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, this.CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, this.StatusResultId2Str());
                // The Boolean is passed as is; how it is rendered as text is left to the inherited
                // helper.
                AddXmlElementLevel2(ref doc, ref rootNode, X_VALUE, _value);

                bytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bytes = null;
            }
            return bytes;
        }

        override protected void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            Debug.Assert(abstracts != null);

            try
            {
                this.CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.SetClearStethMuteNotifCmd)
                {
                    // Casting an int to an enum does no range check, so a number with no matching
                    // member is stored unchanged as StatusResultId.
                    Int32 intTemp = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)intTemp;

                    // The value is read after the status. If this read throws, StatusResultId has
                    // already been replaced by the time the catch block runs.
                    _value = GetXmlValueBool(abstracts, X_VALUE);
                }
                else
                {
                    // The base. prefix makes explicit that this calls the inherited overload, not
                    // this class's Init, whose third parameter is a Boolean.
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
    #endregion

    #region SetLockReconnectDiscoveryReq
    /// <summary>
    /// Carries an enabled flag and a duration. It has no JSON methods, and its XML neither writes
    /// nor reads a status element.
    /// </summary>
    [Serializable()]
    public class SetLockReconnectDiscoveryReq : BaseMessage<SetLockReconnectDiscoveryReq>
    {
        public Boolean enabled;   
        /// <summary>
        /// Written to XML as given, with no range check; zero is the constructor default.
        /// </summary>
        public Int32 duration;

        /// <summary>
        /// constructor()
        /// </summary>
        /// 

        public SetLockReconnectDiscoveryReq()
        {
            CommandId = CapSureRemoteCmd.SetLockReconnectDiscoveryReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            this.enabled = false;
            this.duration = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, Boolean _enabled, Int32 _duration)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.enabled = _enabled;
            this.duration = _duration;
            // Init resets the status last, after the payload, with the same NoStatus value as the
            // other messages.
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, this.CommandId2Str());
                // The enabled and duration elements must keep the names the reader below looks up,
                // or a round trip loses them.
                AddXmlElementLevel2(ref doc, ref rootNode, X_ENABLED, this.enabled);
                AddXmlElementLevel2(ref doc, ref rootNode, X_DURATION, this.duration);

                bytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bytes = null;
            }
            return bytes;
        }

        override protected void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            Debug.Assert(abstracts != null);

            try
            {
                this.CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.SetLockReconnectDiscoveryReqCmd)
                {
                    // The flag is assigned before the duration is parsed. If the duration read
                    // throws, enabled keeps the newly read value while the catch marks the message
                    // Fail.
                    this.enabled = GetXmlValueBool(abstracts, X_ENABLED);
                    this.duration = GetXmlValueInt(abstracts, X_DURATION);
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
    }
    #endregion

    #region SetServerMaintenanceReq
    /// <summary>
    /// Carries an enabled flag and a scheduled time kept as plain text. It has XML support only and
    /// no status element.
    /// </summary>
    [Serializable()]
    public class SetServerMaintenanceReq : BaseMessage<SetServerMaintenanceReq>
    {
        public Boolean enabled;
        /// <summary>
        /// The text is never parsed or checked in this class; the constructor sets it to an empty
        /// string.
        /// </summary>
        public String scheduledTime;   

        /// <summary>
        /// constructor()
        /// </summary>
        /// 

        public SetServerMaintenanceReq()
        {
            CommandId = CapSureRemoteCmd.SetServerMaintenanceReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            this.enabled = false;
            this.scheduledTime = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, Boolean _enabled, String _scheduledTime)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.enabled = _enabled;
            this.scheduledTime = _scheduledTime;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, this.CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_ENABLED, this.enabled);
                // The scheduled time goes under the X_TIMESTAMP element name, and the reader below
                // must use the same constant for the round trip to work.
                AddXmlElementLevel2(ref doc, ref rootNode, X_TIMESTAMP, this.scheduledTime);

                bytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bytes = null;
            }
            return bytes;
        }

        override protected void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            Debug.Assert(abstracts != null);

            try
            {
                this.CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.SetServerMaintenanceReqCmd)
                {
                    this.enabled = GetXmlValueBool(abstracts, X_ENABLED);
                    // The string is taken exactly as stored in the element, so whatever text
                    // format the sender used comes back unchanged.
                    this.scheduledTime = GetXmlValueString(abstracts, X_TIMESTAMP);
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
    }
    #endregion

    #region EnableTE2WebRTCReq
    /// <summary>
    /// Has no payload, but unlike the camera release request it writes and reads the status result,
    /// so a reply can carry success or failure.
    /// </summary>
    [Serializable()]
    public class EnableTE2WebRTCReq : BaseMessage<EnableTE2WebRTCReq>
    {
        /// <summary>
        /// constructor()
        /// </summary>
        /// 

        public EnableTE2WebRTCReq()
        {
            CommandId = CapSureRemoteCmd.EnableTE2WebRTCReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Returns an empty object because the status is not part of the JSON form, so JSON alone
        /// cannot carry a result.
        /// </summary>
        public string GetJSON()
        {
            return "{}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool successB = false;

            try
            {

                successB = true;
            }

            catch (Exception)
            {

            }
            return successB;
        }

        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, this.CommandId2Str());
                // Writes the status as the string from StatusResultId2Str, and the reader below
                // parses it back as an integer, so the two must stay in step.
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, this.StatusResultId2Str());

                bytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bytes = null;
            }
            return bytes;
        }

        override protected void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            Debug.Assert(abstracts != null);

            try
            {
                this.CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.EnableTE2WebRTCReqCmd)
                {
                    // As in the notification above, the integer is cast without validation, so any
                    // number is accepted as a result code.
                    Int32 intTemp = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)intTemp;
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
    }
    #endregion

    #region EnableTimeoutReq
    /// <summary>
    /// Follows the same shape as the WebRTC request: no payload, an empty JSON object, and a status
    /// element in both XML directions.
    /// </summary>
    [Serializable()]
    public class EnableTimeoutReq : BaseMessage<EnableTimeoutReq>
    {
        /// <summary>
        /// constructor()
        /// </summary>
        /// 

        public EnableTimeoutReq()
        {
            CommandId = CapSureRemoteCmd.EnableTimeoutReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            return "{}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            // As in the other payload-free messages, the try body cannot fail, so success depends
            // only on the base call returning normally.
            bool successB = false;

            try
            {

                successB = true;
            }

            catch (Exception)
            {

            }
            return successB;
        }

        /// <summary>
        /// Converts the enum to its underlying integer written in decimal, so a member whose value
        /// is 3 yields "3" rather than the member's name.
        /// </summary>
        private String AutoLogoffReason2Str(AutoLogoffReasonEnum reason)
        {
            return ((Int32)reason).ToString();
        }

        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, this.CommandId2Str());
                // Only the command id and status are written; nothing produced by the helper above
                // appears in this document.
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, this.StatusResultId2Str());

                bytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bytes = null;
            }
            return bytes;
        }

        override protected void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            Debug.Assert(abstracts != null);

            try
            {
                this.CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.EnableTimeoutReqCmd)
                {
                    // A missing or non-numeric status element makes GetXmlValueInt throw only if
                    // that helper throws on such input; if it does, the catch marks the message
                    // Fail.
                    Int32 intTemp = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)intTemp;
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
    }
    #endregion
}
