/*
 * Defines three messages for the remote command channel. Each derives from the generic BaseMessage
 * and can produce a transport byte stream and hand-built JSON. ResetPasswordReq carries a user key
 * and ResetPasswordResp returns a status and a passcode; both write command id and status into XML
 * and fill their fields from XML only when the given command id is their own. RoutableServerMsg
 * instead wraps an opaque byte payload behind a small XML inner header that may name a destination
 * conference, framed as message header, 4-byte inner-header length, inner header, payload. On a
 * wrong command id or an exception, the XML and byte decoders call Init with Unknown endpoints and
 * a Fail result, and the JSON decoders return false.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// Request naming the user key whose password is to be reset.
    /// </summary>
    [Serializable]
    public class ResetPasswordReq : BaseMessage<ResetPasswordReq>
    {
        public ResetPasswordReq()
        {
            CommandId = DraneRenRemoteCmd.ResetPasswordReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // userPk stays at -1 until Init or one of the decoders sets it.
            userPk = -1;
        }

        /// <summary>
        /// Also resets StatusResultId to NoStatus, so a reused request object doesn't carry an old
        /// result.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, decimal userpk)
        {
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            userPk = userpk;
        }

        #region properties
        public decimal userPk;
        #endregion //properties

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Built by string concatenation, so userPk is written as a bare JSON number from
            // decimal's ToString; userPk 42 gives {"userPk":42}.
            string retVal = "{" + "\"userPk\":" + userPk + "}";
            return retVal;
        }
        /// <summary>
        /// Base fields are read first. Returns false when userPk is missing or can't be cast to
        /// decimal, and userPk then keeps its previous value.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool retval = false;
            try
            {
                userPk = (decimal)json_o.userPk;
                retval = true;
            }
            catch (Exception)
            {
            }
            return retval;
        }
        #region xmlmsgs

        /// <summary>
        /// Writes command id, status and userPk as level-2 elements under the initial XML root; any
        /// exception returns null rather than a partial document.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] retVal = null;
            XmlDocument xdoc = null;
            XmlNode xmlAbst = null;
            try
            {
                CreateInitialXml(ref xdoc, ref xmlAbst);
                AddXmlElementLevel2(ref xdoc, ref xmlAbst, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xdoc, ref xmlAbst, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xdoc, ref xmlAbst, X_USERPK, userPk);
                retVal = XmlDocument2ByteArray(xdoc);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Status and userPk are read only when the command id handed in is this type's
                // own; a missing or malformed element throws into the catch below.
                if (CommandId == DraneRenRemoteCmd.ResetPasswordReqCmd)
                {
                    int result = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)(result);
                    userPk = GetXmlValueDecimal(abstracts, X_USERPK);
                }
                else
                {
                    Init(
                        ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(
                    ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown,
                    DraneRenRemoteCmdResult.Fail);
            }
        }
        #endregion //xmlmsgs

    }

    /// <summary>
    /// Reply to a password reset carrying a result status and a passcode.
    /// </summary>
    [Serializable]
    public class ResetPasswordResp : BaseMessage<ResetPasswordResp>
    {
        public ResetPasswordResp()
        {
            CommandId = DraneRenRemoteCmd.ResetPasswordRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Starts empty rather than null because GetJSON passes it to Uri.EscapeDataString,
            // which throws on null.
            passcode = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint,
            DraneRenRemoteCmdResult statusResultId, 
            string pc = "")
        {
            StatusResultId = statusResultId;
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            passcode = pc;
        }

        #region properties
        public string passcode;
        #endregion //properties

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Result is written as the enum's underlying number, and passcode is percent-encoded
            // so quotes or backslashes can't break the JSON. Numeric status 1 with passcode "a b"
            // gives {"Result":1,"passcode":"a%20b"}.
            int res1 = (int)(StatusResultId);
            string retVal = "{" +
                "\"Result\":" + res1 + "," +
                "\"passcode\":\"" + System.Uri.EscapeDataString(passcode) + "\"" +
                "}";
            return retVal;
        }
        /// <summary>
        /// Mirrors GetJSON: Result is cast back to the enum and passcode is unescaped with
        /// UnescapeDataString. Returns false if either member is missing or unconvertible.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool retval = false;
            try
            {
                StatusResultId = (DraneRenRemoteCmdResult)(json_o.Result);
                passcode = System.Uri.UnescapeDataString((string)json_o.passcode);
                retval = true;
            }
            catch (Exception)
            {
            }
            return retval;
        }
        #region xmlmsgs

        /// <summary>
        /// Same layout as the request, with the passcode element in place of the user key; null on
        /// any failure.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] retVal = null;
            XmlDocument xdoc = null;
            XmlNode xmlAbst = null;
            try
            {
                CreateInitialXml(ref xdoc, ref xmlAbst);
                AddXmlElementLevel2(ref xdoc, ref xmlAbst, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xdoc, ref xmlAbst, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xdoc, ref xmlAbst, X_PASSCODE, passcode);
                retVal = XmlDocument2ByteArray(xdoc);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // On a mismatched command id, the else branch marks the reply Fail and clears
                // passcode to an empty string.
                if (CommandId == DraneRenRemoteCmd.ResetPasswordRespCmd)
                {
                    int result = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)(result);
                    passcode = GetXmlValueString(abstracts, X_PASSCODE);
                }
                else
                {
                    Init(
                        ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        DraneRenRemoteCmdResult.Fail,
                        "");
                }
            }
            catch
            {
                Init(
                    ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown,
                    DraneRenRemoteCmdResult.Fail,
                    "");
            }
        }
        #endregion //xmlmsgs

    }
    /// <summary>
    /// Carries an arbitrary payload to be routed, optionally addressed to a conference, using a
    /// custom byte encapsulation instead of the XML body used by the other messages.
    /// </summary>
    [Serializable]
    public class RoutableServerMsg : BaseMessage<RoutableServerMsg>
    {
        public RoutableServerMsg()
        {
            CommandId = DraneRenRemoteCmd.RoutableServerMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Empty rather than null, so a default-constructed message encapsulates to a
            // zero-length payload.
            message = new byte[0];
            destinationConferenceId = null;
        }

        /// <summary>
        /// Passing null for _destinationConferenceId leaves the conference element out of the inner
        /// header.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, byte[] _message, int? _destinationConferenceId = null)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            message = _message;
            destinationConferenceId = _destinationConferenceId;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        #region properties
        public byte[] message;
        public int? destinationConferenceId;
        #endregion //properties

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        #region inner header handling

        /// <summary>
        /// Holds no command id or status, only the optional conference id; without one the result
        /// is just the initial XML from CreateInitialXml.
        /// </summary>
        private byte[] GenerateInnerHeader()
        {
            byte[] retVal = null;
            XmlDocument xdoc = null;
            XmlNode xmlAbst = null;
            try
            {
                CreateInitialXml(ref xdoc, ref xmlAbst);
                if(destinationConferenceId.HasValue)
                {
                    AddXmlElementLevel2(ref xdoc, ref xmlAbst, X_CONFERENCEID, destinationConferenceId.Value);
                }
                retVal = XmlDocument2ByteArray(xdoc);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        /// <summary>
        /// A missing element clears destinationConferenceId. int.Parse throws on non-integer text,
        /// which the caller's catch turns into a Fail reset.
        /// </summary>
        private void ParseInnerHeader(XElement abstracts)
        {
            XElement s = abstracts.Element(X_CONFERENCEID);
            if (s != null)
                destinationConferenceId = int.Parse(s.Value);
            else
                destinationConferenceId = null;
        }
        #endregion //inner header handling

        /// <summary>
        /// Inner header, 4 byte length int (inner header size), x byte headersize, x2 byte message
        /// </summary>
        /// <returns></returns>
        public override byte[] GetByteArrayEncapsulation()
        {
            byte[] retVal = null;
            try
            {
                byte[] innerheader = GenerateInnerHeader();
                // The message header is told the length of everything after it: 4 bytes for the
                // inner-header length, plus the inner header, plus the payload.
                byte[] hd = base.messageHeader.ToArray(4 + innerheader.Length + message.Length);
                retVal = new byte[hd.Length + 4 + innerheader.Length + message.Length];

                // Offsets into the output: with an H-byte header, a 30-byte inner header and a
                // 100-byte message, the array is H+134 long, with the length int at H, the inner
                // header at H+4 and the message at H+34.
                int hi = hd.Length;
                int ii = hi + 4;
                int mi = ii + innerheader.Length;
                Buffer.BlockCopy(hd, 0, retVal, 0, hd.Length);
                Utilities.BytewiseHelper.InsertIntInByteArr(retVal, innerheader.Length, hi);
                Buffer.BlockCopy(innerheader, 0, retVal, ii, innerheader.Length);
                Buffer.BlockCopy(message, 0, retVal, mi, message.Length);
            }
            catch
            {
                // Any exception during building returns null, including when message or the inner
                // header is null.
                retVal = null;
            }
            return retVal;
        }
        /// <summary>
        /// Expects bArray to begin with the 4-byte inner-header length, which is the layout
        /// GetByteArrayEncapsulation writes after the message header.
        /// </summary>
        protected override void InitfromByteArrayEncapsulationInternal(byte[] bArray, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.RoutableServerMsgCmd)
                {
                    int iheadersize = Utilities.BytewiseHelper.GetIntFromByteArr(bArray, 0);
                    byte[] headerArr = new byte[iheadersize];
                    Buffer.BlockCopy(bArray, 4, headerArr, 0, headerArr.Length);
                    XElement abstracts;
                    // If the inner header doesn't convert to XML, nothing is changed: message and
                    // destinationConferenceId keep their old values and no Fail reset happens.
                    if(ConvertByteArray2Xml(headerArr, out abstracts))
                    {
                        ParseInnerHeader(abstracts);
                        // The payload is whatever follows the inner header. A 134-byte array with
                        // iheadersize 30 gives header bytes 4 to 33 and a 100-byte message from
                        // offset 34.
                        message = new byte[bArray.Length - 4 - iheadersize];
                        Buffer.BlockCopy(bArray, 4 + iheadersize, message, 0, message.Length);
                    }
                }
                else
                {
                    Init(
                        ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(
                    ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown,
                    DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
