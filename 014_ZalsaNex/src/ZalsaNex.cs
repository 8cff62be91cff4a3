/*
 * Defines request, response and notification messages for remote commands. Each one is a
 * BaseMessage<T> subclass that carries a command id, source and destination endpoints, a status
 * result and its own payload fields. A message is filled by its constructor plus Init, by
 * InitFromJSON from a dynamic object, or by InitfromXmlInternal from parsed XML. It goes out as
 * XML through GetXml, as hand-built JSON through GetJSON where that exists, or through
 * GetTransportByteStream. GetXml writes the command id first and then the payload through the base
 * helpers, and returns null if any step throws. Parsing compares the command id passed in with the
 * class's own; on a mismatch or any exception it falls back to a three-argument Init with Unknown
 * endpoints and a Fail result.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace ZalsaNex
{
    /// <summary>
    /// Response to a password change that carries the status result plus a failure reason. The
    /// reason starts at NoError and is sent in both XML and JSON as its integer value.
    /// </summary>
    [Serializable]
    public class ChangePasswordResp : BaseMessage<ChangePasswordResp>
    {
        // value
        public UpdateUserFailureEnum _failureStatus;
        /// <summary>
        /// Sets the command id this type answers to, which InitfromXmlInternal later compares
        /// against incoming XML. Endpoints start as Unknown until Init is called.
        /// </summary>
        public ChangePasswordResp()
        {
            CommandId = CapSureRemoteCmd.ChangePasswordRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _failureStatus = UpdateUserFailureEnum.NoError;
        }

        /// <summary>
        /// Declared with new, so it hides any base Init rather than overriding it. Because it takes
        /// four arguments, the three-argument fallback calls in InitfromXmlInternal still bind to
        /// the base version.
        /// </summary>
        new public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId,
            UpdateUserFailureEnum failureStatus)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _failureStatus = failureStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int statusResultId = (int)StatusResultId;
            int failureStatus = (int)_failureStatus;

            // Built by concatenation with both enums cast to int, so they go out as numbers. For
            // example, a status of 1 and a failure of 0 give {"Result":1,"failureStatus":0}. The
            // key names must match the ones InitFromJSON reads.
            return "{\"Result\":" + statusResultId + ",\"failureStatus\":" + failureStatus + "}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // The cast to object is required because C# cannot dynamically dispatch a call made
            // through base. The base result is ignored, so success here depends only on the fields
            // read below.
            base.InitFromJSON((object)json_o);
            bool success = false;
            try
            {
                // Member lookup and the enum conversion happen at run time, and a missing member
                // or unconvertible value throws into the empty catch. Fields already assigned keep
                // their new values: if failureStatus is missing, StatusResultId is updated but
                // false is returned.
                StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                _failureStatus = (UpdateUserFailureEnum)json_o.failureStatus;
                success = true;
            }
            catch (Exception)
            {
            }
            return success;
        }

        /// <summary>
        /// Writes command id, status, then the failure reason as a plain integer, the form
        /// InitfromXmlInternal reads back with GetXmlValueInt.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] xmlStream = null;
            System.Xml.XmlDocument xmlDocument = null;
            System.Xml.XmlNode xmlNodeLevel1 = null;

            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlNodeLevel1);

                // append data for first level

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_COMMAND_ID, CommandId2Str());

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_FAILURESTATUS, (int)_failureStatus);

                xmlStream = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                // Any failure while building or converting the document yields null rather than
                // partial bytes, so callers must check for null.
                xmlStream = null;
            }

            return xmlStream;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // Assigned before the check, so the comparison below tests the command supplied by
                // the caller rather than the constructor's value.
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.ChangePasswordRespCmd)
                {
                    int statusResultId = GetXmlValueInt(abstracts, X_STATUS);
                    // Casting an int to an enum does no range check, so an integer with no named
                    // member is stored as it is.
                    StatusResultId = (CapSureRemoteCmdResult)statusResultId;

                    _failureStatus = (UpdateUserFailureEnum)GetXmlValueInt(abstracts, X_FAILURESTATUS);
                }
                else
                {
                    // Reached when the XML carries a different command. This class's Init takes
                    // four parameters, so this three-argument call binds to the base Init.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }

    /// <summary>
    /// Request with no payload beyond the common header, so its XML holds only the command id and
    /// the status.
    /// </summary>
    [Serializable]
    public class CheckLicenseReq : BaseMessage<CheckLicenseReq>
    {
        public CheckLicenseReq()
        {
            CommandId = CapSureRemoteCmd.CheckLicenseReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// Hides any base Init and forces the status to NoStatus, so GetXml writes NoStatus rather
        /// than whatever value was held before.
        /// </summary>
        new public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] xmlStream = null;
            System.Xml.XmlDocument xmlDocument = null;
            System.Xml.XmlNode xmlNodeLevel1 = null;

            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlNodeLevel1);

                // append data for first level

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_COMMAND_ID, CommandId2Str());

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_STATUS, StatusResultId2Str());

                xmlStream = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                xmlStream = null;
            }

            return xmlStream;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.CheckLicenseReqCmd)
                {
                    // Reads back whatever status the sender wrote, even though this side's Init
                    // always sets NoStatus.
                    int statusResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResultId;
                }
                else
                {
                    // The local Init takes two parameters, so this three-argument fallback binds
                    // to the base Init.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }

    /// <summary>
    /// Request carrying an identifier and an audio header string. Unlike the other messages here,
    /// its XML has no status element.
    /// </summary>
    [Serializable]
    public class ClearCastLinkReq : BaseMessage<ClearCastLinkReq>
    {
        // values
        public decimal id;
        public string audioHeader;

        /// <summary>
        /// These defaults are what GetXml writes if Init is never called: an identifier of -1 and
        /// an empty header element.
        /// </summary>
        public ClearCastLinkReq()
        {
            CommandId = CapSureRemoteCmd.ClearCastLinkReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;

            id = -1;
            audioHeader = "";
        }

        /// <summary>
        /// Sets only the payload, so endpoints and status keep the constructor's Unknown and
        /// NoStatus values unless set elsewhere.
        /// </summary>
        public void Init(decimal identifier, string _audioHeader)
        {
            id = identifier;
            audioHeader = _audioHeader;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] xmlStream = null;
            System.Xml.XmlDocument xmlDocument = null;
            System.Xml.XmlNode xmlNodeLevel1 = null;

            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlNodeLevel1);

                // append data for first level

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_COMMAND_ID, CommandId2Str());

                // The identifier travels under X_CONFERENCEID and the header under X_BYTES.
                // InitfromXmlInternal reads the same two names, so renaming either on one side
                // breaks the round trip.
                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_CONFERENCEID, id);

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_BYTES, audioHeader);

                xmlStream = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                xmlStream = null;
            }

            return xmlStream;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.ClearCastLinkReqCmd)
                {
                    // Only these two elements are read and no status is expected, matching what
                    // GetXml writes.
                    id = GetXmlValueDecimal(abstracts, X_CONFERENCEID);
                    audioHeader = GetXmlValueString(abstracts, X_BYTES);
                }
                else
                {
                    // Init(decimal, string) cannot take three arguments, so this fallback binds to
                    // the base Init.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }

    /// <summary>
    /// Response to the link-clearing request that carries only a status.
    /// </summary>
    [Serializable]
    public class ClearCastLinkResp : BaseMessage<ClearCastLinkResp>
    {
        public ClearCastLinkResp()
        {
            CommandId = CapSureRemoteCmd.ClearCastLinkRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Changes only the status; endpoints stay as set by the constructor or by a base Init.
        /// </summary>
        public void Init(CapSureRemoteCmdResult status)
        {
            StatusResultId = status;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] xmlStream = null;
            System.Xml.XmlDocument xmlDocument = null;
            System.Xml.XmlNode xmlNodeLevel1 = null;

            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlNodeLevel1);

                // append data for first level

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_COMMAND_ID, CommandId2Str());

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_STATUS, StatusResultId2Str());

                xmlStream = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                xmlStream = null;
            }

            return xmlStream;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.ClearCastLinkRespCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                }
                else
                {
                    // The local Init has one parameter, so this three-argument call binds to the
                    // base Init.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }

    /// <summary>
    /// Connection-state notification. Neither its constructor nor its Init sets StatusResultId, so
    /// GetXml writes whatever value the base class holds.
    /// </summary>
    [Serializable]
    public class ClearCastStateNotif : BaseMessage<ClearCastStateNotif>
    {
        // values
        public bool _isConnected;

        public ClearCastStateNotif()
        {
            CommandId = CapSureRemoteCmd.ClearCastStateNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            _isConnected = false;
        }

        /// <summary>
        /// Sets endpoints and the flag but leaves the status untouched.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, Boolean isConencted)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            _isConnected = isConencted;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // bool.ToString gives "True" or "False", and lowering the case turns these into the
            // JSON literals true and false, for example {"isConnected":true}.
            return "{\"isConnected\":" + _isConnected.ToString().ToLower() + "}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool success = false;
            try
            {
                // A missing isConnected member or a non-boolean value throws into the catch, so
                // the method returns false and leaves _isConnected unchanged.
                _isConnected = (bool)json_o.isConnected;
                success = true;
            }
            catch (Exception)
            {
            }
            return success;
        }

        public override byte[] GetXml()
        {
            byte[] xmlStream = null;
            System.Xml.XmlDocument xmlDocument = null;
            System.Xml.XmlNode xmlNodeLevel1 = null;

            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlNodeLevel1);

                // append data for first level

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_COMMAND_ID, CommandId2Str());

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_STATUS, StatusResultId2Str());

                // The flag is written through the base helper and read back by GetXmlValueBool in
                // InitfromXmlInternal; the two must agree on the text form.
                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_ISCONNECTED, _isConnected);

                xmlStream = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                xmlStream = null;
            }

            return xmlStream;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.ClearCastStateNotifCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    _isConnected = GetXmlValueBool(abstracts, X_ISCONNECTED);
                }
                else
                {
                    // The local Init expects a Boolean third argument, and a
                    // CapSureRemoteCmdResult does not convert to it, so this call binds to the
                    // base Init.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }

    /// <summary>
    /// Request to clear a user's password history, keyed by a decimal user key that starts at -1
    /// until Init sets it.
    /// </summary>
    [Serializable]
    public class ClearPasswordHistoryReq : BaseMessage<ClearPasswordHistoryReq>
    {
        // Values
        public decimal userPk;

        public ClearPasswordHistoryReq()
        {
            CommandId = CapSureRemoteCmd.ClearPasswordHistoryReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            userPk = -1;
        }

        /// <summary>
        /// Also resets the status to NoStatus, so a request built here never carries a stale result
        /// into GetXml.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal userpk)
        {
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            userPk = userpk;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The decimal is concatenated straight into the JSON text; for example, a key of 42
            // gives {"userPk":42}.
            return "{\"userPk\":" + userPk + "}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool success = false;

            try
            {
                // The dynamic value is converted to decimal at run time. If the member is missing
                // or cannot convert, false is returned and userPk keeps its previous value.
                userPk = (decimal)json_o.userPk;
                success = true;
            }
            catch (Exception)
            {
            }

            return success;
        }

        public override byte[] GetXml()
        {
            byte[] xmlStream = null;
            System.Xml.XmlDocument xmlDocument = null;
            System.Xml.XmlNode xmlNodeLevel1 = null;

            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlNodeLevel1);

                // append data for first level

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_COMMAND_ID, CommandId2Str());

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_STATUS, StatusResultId2Str());

                // The key is written after the status, and InitfromXmlInternal reads both back
                // under the same element names.
                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_USERPK, userPk);

                xmlStream = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                xmlStream = null;
            }

            return xmlStream;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.ClearPasswordHistoryReqCmd)
                {
                    int statusResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResultId;

                    userPk = GetXmlValueDecimal(abstracts, X_USERPK);
                }
                else
                {
                    // An enum has no implicit conversion to decimal, so this call binds to the
                    // base Init rather than the local Init taking a decimal key.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }

    /// <summary>
    /// Response to the password-history request that carries only a status.
    /// </summary>
    [Serializable]
    public class ClearPasswordHistoryResp : BaseMessage<ClearPasswordHistoryResp>
    {
        public ClearPasswordHistoryResp()
        {
            CommandId = CapSureRemoteCmd.ClearPasswordHistoryRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// Its parameter list exactly matches the fallback calls in InitfromXmlInternal. Unlike the
        /// other classes here, those calls therefore bind to this method, which sets Unknown
        /// endpoints and the Fail status.
        /// </summary>
        new public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId)
        {
            StatusResultId = statusResultId;
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int statusResultId = (int)StatusResultId;
            // The enum is sent as its integer value under the key Result, the same key
            // InitFromJSON reads back.
            return "{\"Result\":" + statusResultId + "}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool success = false;
            try
            {
                // The conversion from the dynamic member to the enum happens at run time; a
                // missing Result member throws into the catch and false is returned.
                StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                success = true;
            }
            catch (Exception)
            {
            }
            return success;
        }

        public override byte[] GetXml()
        {
            byte[] xmlStream = null;
            System.Xml.XmlDocument xmlDocument = null;
            System.Xml.XmlNode xmlNodeLevel1 = null;

            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlNodeLevel1);

                // append data for first level

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_COMMAND_ID, CommandId2Str());

                AddXmlElementLevel2(ref xmlDocument, ref xmlNodeLevel1, X_STATUS, StatusResultId2Str());

                xmlStream = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                xmlStream = null;
            }

            return xmlStream;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.ClearPasswordHistoryRespCmd)
                {
                    int statusResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResultId;
                }
                else
                {
                    // Binds to this class's own three-parameter Init, so the mismatch path sets
                    // StatusResultId to Fail directly here.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}  // End of namespace
