/*
 * Defines seven message types that share one pattern on top of BaseMessage. The constructor stamps
 * the command id and sets both endpoints to Unknown, and Init fills in the endpoints, status and
 * payload before sending. GetXml, or GetJSON where present, turns the object into wire text.
 * GetXml writes the command id and status first, then the type's own payload elements, and returns
 * null instead of throwing when any step fails. On receipt, InitfromXmlInternal is handed the
 * command id already parsed; it reads status and payload only when that id matches the class's own
 * command, and otherwise marks the message Fail with Unknown endpoints.
 */
using System;
using System.Web;

namespace ZalsaNex
{
    [Serializable]
    public class EPShutdownNotif : BaseMessage<EPShutdownNotif>
    {
        /// <summary>
        /// Payload endpoint, kept apart from SourceEndpoint and DestinationEndpoint. GetXml writes
        /// it as its integer enum value under X_ENDPOINT, and InitfromXmlInternal casts that
        /// integer back.
        /// </summary>
        public ApplicationEndpoint _appEndpoint;
        public EPShutdownNotif()
        {
            // The command id is fixed here, so a freshly built object already identifies its type.
            // The Unknown endpoints are placeholders until Init is called.
            CommandId = DraneRenRemoteCmd.EPShutdownNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _appEndpoint = ApplicationEndpoint.Unknown;
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ApplicationEndpoint appEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _appEndpoint = appEndpoint;
            // The notice starts with NoStatus. Unlike EPShutdownResp, this Init gives the caller
            // no way to pass a result.
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }
        public override byte[] GetTransportByteStream()
        {
            // Hands this instance to the generic base, which produces the transport bytes for the
            // concrete type.
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] tmpXmlBStr = null;
            System.Xml.XmlDocument xmldocbstr = null;
            System.Xml.XmlNode rootnode = null;
            // Any failure while building or converting the document is swallowed and reported as a
            // null result, so a caller must check for null before sending.
            try
            {
                // Both locals are passed by ref and this call must run first, since the following
                // calls add elements under rootnode inside xmldocbstr.
                CreateInitialXml(ref xmldocbstr, ref rootnode);
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_STATUS, StatusResultId2Str());
                // The enum goes out as an int, so the value only round-trips while sender and
                // receiver share the same ApplicationEndpoint numbering.
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_ENDPOINT, (int)_appEndpoint);
                tmpXmlBStr = XmlDocument2ByteArray(xmldocbstr);
            }
            catch
            {
                tmpXmlBStr = null;
            }
            return tmpXmlBStr;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                // CommandId is taken from cmd before the check, so the comparison tests the id
                // parsed by the caller, not the one set by the constructor.
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.EPShutdownNotifCmd)
                {
                    // The status arrives as an int and is cast to the enum without a range check,
                    // so a number with no named member is kept as it is.
                    int tmpStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)tmpStatus;
                    _appEndpoint = (ApplicationEndpoint)GetXmlValueInt(abstracts, X_ENDPOINT);
                }
                else
                {
                    // A command id that belongs to another message leaves the payload unread and
                    // resets the message with Unknown endpoints and a Fail result.
                    base.Init(ApplicationEndpoint.Unknown,
                              ApplicationEndpoint.Unknown,
                              DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Reached when reading a value throws. The same Fail reset as for a wrong command
                // id is applied, after CommandId has already been set from cmd.
                base.Init(ApplicationEndpoint.Unknown,
                          ApplicationEndpoint.Unknown,
                          DraneRenRemoteCmdResult.Fail);

            }
        }
    }
}

namespace ZalsaNex
{
    [Serializable]
    public class EPShutdownReq : BaseMessage<EPShutdownReq>
    {
        /// <summary>
        /// Carries the endpoint named by the request under the same X_ENDPOINT tag that the notice
        /// and the response use. The three XML layouts therefore match, and only the command id
        /// tells them apart.
        /// </summary>
        public ApplicationEndpoint _appEndpoint2Stop;
        public EPShutdownReq()
        {
            CommandId = DraneRenRemoteCmd.EPShutdownReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _appEndpoint2Stop = ApplicationEndpoint.Unknown;
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ApplicationEndpoint appEndpoint2Stop)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _appEndpoint2Stop = appEndpoint2Stop;
            // A request is sent with NoStatus. EPShutdownResp is the shutdown type whose Init
            // takes a result.
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] tmpXmlBStr = null;
            System.Xml.XmlDocument xmldocbstr = null;
            System.Xml.XmlNode rootnode = null;
            try
            {
                CreateInitialXml(ref xmldocbstr, ref rootnode);
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_ENDPOINT, (int)_appEndpoint2Stop);
                tmpXmlBStr = XmlDocument2ByteArray(xmldocbstr);
            }
            catch
            {
                tmpXmlBStr = null;
            }
            return tmpXmlBStr;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only EPShutdownReqCmd is accepted. XML from the notice or the response has an
                // identical layout, but it falls into the Fail branch because its command id
                // differs.
                if (CommandId == DraneRenRemoteCmd.EPShutdownReqCmd)
                {
                    int tmpStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)tmpStatus;
                    _appEndpoint2Stop = (ApplicationEndpoint)GetXmlValueInt(abstracts, X_ENDPOINT);
                }
                else
                {
                    base.Init(ApplicationEndpoint.Unknown,
                              ApplicationEndpoint.Unknown,
                              DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown,
                          ApplicationEndpoint.Unknown,
                          DraneRenRemoteCmdResult.Fail);

            }
        }
    }
}

namespace ZalsaNex
{
    [Serializable]
    public class EPShutdownResp : BaseMessage<EPShutdownResp>
    {
        public ApplicationEndpoint _appEndpoint;
        public EPShutdownResp()
        {
            CommandId = DraneRenRemoteCmd.EPShutdownRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _appEndpoint = ApplicationEndpoint.Unknown;
        }
        /// <summary>
        /// Here, unlike the notice and the request, the caller supplies the result. StatusResultId
        /// then holds the outcome, while _appEndpoint names the endpoint.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult statusResultId, ApplicationEndpoint appEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _appEndpoint = appEndpoint;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] tmpXmlBStr = null;
            System.Xml.XmlDocument xmldocbstr = null;
            System.Xml.XmlNode rootnode = null;
            try
            {
                CreateInitialXml(ref xmldocbstr, ref rootnode);
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_ENDPOINT, (int)_appEndpoint);
                tmpXmlBStr = XmlDocument2ByteArray(xmldocbstr);
            }
            catch
            {
                tmpXmlBStr = null;
            }
            return tmpXmlBStr;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.EPShutdownRespCmd)
                {
                    int tmpStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)tmpStatus;
                    _appEndpoint = (ApplicationEndpoint)GetXmlValueInt(abstracts, X_ENDPOINT);

                }
                else
                {
                    // This three-argument call cannot bind to this class's four-argument Init. It
                    // resolves to the inherited overload, the same one the other shutdown types
                    // reach through base.Init.
                    Init(ApplicationEndpoint.Unknown,
                              ApplicationEndpoint.Unknown,
                              DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown,
                          ApplicationEndpoint.Unknown,
                          DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}

namespace ZalsaNex
{
    [Serializable]
    public class ForceLogoffMsg : BaseMessage<ForceLogoffMsg>
    {
        /// <summary>
        /// Decimal user key, which is -1 after construction. It is written to XML under X_PK and to
        /// JSON as a bare number.
        /// </summary>
        public decimal userPk;
        public ForceLogoffMsg()
        {
            CommandId = DraneRenRemoteCmd.ForceLogoffMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            userPk = -1;
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal userpk)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Init marks this message Success outright, unlike the request types, which start with
            // NoStatus.
            StatusResultId = DraneRenRemoteCmdResult.Success;
            userPk = userpk;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public string GetJSON()
        {
            // Builds the JSON by concatenation, with the decimal emitted unquoted through its
            // string conversion. For example, a userPk of 42 yields {"userPk":42}.
            string json = "{\"userPk\":" + this.userPk + "}";
            return json;
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base result is ignored; the return value depends only on reading userPk below.
            base.InitFromJSON(json_o);
            bool rstb = false;
            try
            {
                // The dynamic member lookup and the decimal conversion are resolved at runtime. If
                // either throws, userPk keeps its previous value and false is returned.
                userPk = (decimal)((dynamic)json_o).userPk;
                rstb = true;
            }
            catch (Exception)
            { }
            return rstb;
        }
        public override byte[] GetXml()
        {
            byte[] tmpXmlBStr = null;
            System.Xml.XmlDocument xmldocbstr = null;
            System.Xml.XmlNode rootnode = null;
            try
            {
                CreateInitialXml(ref xmldocbstr, ref rootnode);
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_PK, userPk);
                tmpXmlBStr = XmlDocument2ByteArray(xmldocbstr);
            }
            catch
            {
                tmpXmlBStr = null;
            }
            return tmpXmlBStr;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.ForceLogoffMsgCmd)
                {
                    int tmpStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)tmpStatus;
                    // Read with the decimal getter to match the decimal that GetXml writes under
                    // X_PK.
                    userPk = GetXmlValueDecimal(abstracts, X_PK);
                }
                else
                {
                    base.Init(ApplicationEndpoint.Unknown,
                              ApplicationEndpoint.Unknown,
                              DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown,
                          ApplicationEndpoint.Unknown,
                          DraneRenRemoteCmdResult.Fail);

            }
        }
    }
}

namespace ZalsaNex
{
    [Serializable]
    public class ForgotPasswordReq : BaseMessage<ForgotPasswordReq>
    {
        /// <summary>
        /// Starts as an empty string rather than null, so GetJSON can escape it on a freshly
        /// constructed object; Uri.EscapeDataString throws on null.
        /// </summary>
        public string UserName;
        public ForgotPasswordReq()
        {
            CommandId = DraneRenRemoteCmd.ForgotPasswordReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            UserName = "";
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string username)
        {
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            UserName = username;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public string GetJSON()
        {
            // Uri.EscapeDataString percent-encodes the name, so quotes and backslashes never
            // appear raw inside the JSON string. For example, a b is sent as a%20b. The key is
            // spelled Username, unlike the field.
            string json = "{\"Username\":\"" + Uri.EscapeDataString(this.UserName) + "\"}";
            return json;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool rstb = false;
            try
            {
                // Reads the Username key and reverses the percent-encoding that GetJSON applied,
                // so a%20b becomes a b again. If the lookup or the cast throws, UserName is left
                // unchanged and false is returned.
                UserName = Uri.UnescapeDataString((String)((dynamic)json_o).Username);
                rstb = true;
            }
            catch (Exception)
            { }
            return rstb;
        }
        public override byte[] GetXml()
        {
            byte[] tmpXmlBStr = null;
            System.Xml.XmlDocument xmldocbstr = null;
            System.Xml.XmlNode rootnode = null;
            try
            {
                CreateInitialXml(ref xmldocbstr, ref rootnode);
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_USERNAME, UserName);
                tmpXmlBStr = XmlDocument2ByteArray(xmldocbstr);
            }
            catch
            {
                tmpXmlBStr = null;
            }
            return tmpXmlBStr;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.ForgotPasswordReqCmd)
                {
                    int tmpStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)tmpStatus;
                    // The XML form carries the name unencoded; percent-encoding is applied only to
                    // the JSON form.
                    UserName = GetXmlValueString(abstracts, X_USERNAME);
                }
                else
                {
                    // This class's Init takes a string as its third parameter, so passing a result
                    // enum binds to the inherited overload instead.
                    Init(ApplicationEndpoint.Unknown,
                              ApplicationEndpoint.Unknown,
                              DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown,
                          ApplicationEndpoint.Unknown,
                          DraneRenRemoteCmdResult.Fail);

            }
        }
    }
}

namespace ZalsaNex
{
    [Serializable]
    public class ForgotPasswordResp : BaseMessage<ForgotPasswordResp>
    {
        /// <summary>
        /// This message has no payload beyond the status, which is the whole content of the reply.
        /// </summary>
        public ForgotPasswordResp()
        {
            CommandId = DraneRenRemoteCmd.ForgotPasswordRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult statusResultId)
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
            // The status is sent as its integer enum value under the Result key, so a result whose
            // value is n produces {"Result":n}.
            int tmpRsult = (int)StatusResultId;
            string json = "{\"Result\":" + tmpRsult + "}";
            return json;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool rstb = false;
            try
            {
                // The dynamic Result value is converted to the enum at runtime. A value that
                // cannot be converted throws into the catch, so false is returned and
                // StatusResultId is left as it was.
                StatusResultId = (DraneRenRemoteCmdResult)((dynamic)json_o).Result;
                rstb = true;
            }
            catch (Exception)
            { }
            return rstb;
        }

        public override byte[] GetXml()
        {
            byte[] tmpXmlBStr = null;
            System.Xml.XmlDocument xmldocbstr = null;
            System.Xml.XmlNode rootnode = null;
            try
            {
                CreateInitialXml(ref xmldocbstr, ref rootnode);
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_STATUS, StatusResultId2Str());
                tmpXmlBStr = XmlDocument2ByteArray(xmldocbstr);
            }
            catch
            {
                tmpXmlBStr = null;
            }
            return tmpXmlBStr;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.ForgotPasswordRespCmd)
                {
                    int tmpStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)tmpStatus;
                }
                else
                {
                    // This three-argument call matches the class's own Init exactly, so the
                    // Unknown endpoints and the Fail result are applied through that method rather
                    // than a base overload.
                    Init(ApplicationEndpoint.Unknown,
                              ApplicationEndpoint.Unknown,
                              DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown,
                          ApplicationEndpoint.Unknown,
                          DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}

namespace ZalsaNex
{
    [Serializable]
    public class GeneratePDFFromHTMLReq : BaseMessage<GeneratePDFFromHTMLReq>
    {
        /// <summary>
        /// All three strings default to empty, so a message serialized before Init carries empty
        /// values rather than nulls.
        /// </summary>
        public string HTMLString = "";
        public string FolderName = "";
        public string Extension = "";
        public GeneratePDFFromHTMLReq()
        {
            CommandId = DraneRenRemoteCmd.GeneratePDFFromHTMLReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            HTMLString = "";
            FolderName = "";
            Extension  ="";
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string htmlString, string foldername, string extension)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            HTMLString = htmlString;
            FolderName = foldername;
            Extension = extension;
            // The status starts as NoStatus, as in the other request types.
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // HttpUtility.JavaScriptStringEncode escapes quotes, backslashes and control
            // characters in each value, so a double quote inside the HTML is written as \" and the
            // JSON string stays valid. Unlike ForgotPasswordReq, no percent-encoding is used here.
            return "{\"HTMLString\":\"" + HttpUtility.JavaScriptStringEncode(HTMLString) + "\",\"FolderName\":\"" + HttpUtility.JavaScriptStringEncode(FolderName) + "\",\"Extension\":\"" + HttpUtility.JavaScriptStringEncode(Extension) + "\"}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool rstb = false;
            try
            {
                // The strings are stored exactly as json_o holds them, with no decoding step of
                // the kind ForgotPasswordReq applies. If a later read throws, the fields already
                // assigned keep their new values and false is returned.
                HTMLString = (String)((dynamic)json_o).HTMLString;
                FolderName = (String)((dynamic)json_o).FolderName;
                Extension = (String)((dynamic)json_o).Extension;
                rstb = true;
            }
            catch (Exception)
            { }
            return rstb;
        }
        public override byte[] GetXml()
        {
            byte[] tmpXmlBStr = null;
            System.Xml.XmlDocument xmldocbstr = null;
            System.Xml.XmlNode rootnode = null;
            try
            {
                CreateInitialXml(ref xmldocbstr, ref rootnode);
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_HTMLSTRING, HTMLString);
                // FolderName and Extension go under the shared X_PATH and X_IDENTIFIER tags.
                // InitfromXmlInternal reads them back with the same pairing, and changing either
                // side alone would swap or lose these values.
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_PATH, FolderName);
                AddXmlElementLevel2(ref xmldocbstr, ref rootnode, X_IDENTIFIER, Extension);
                tmpXmlBStr = XmlDocument2ByteArray(xmldocbstr);
            }
            catch
            {
                tmpXmlBStr = null;
            }
            return tmpXmlBStr;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.GeneratePDFFromHTMLReqCmd)
                {
                    int tmpStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)tmpStatus;
                    HTMLString = GetXmlValueString(abstracts, X_HTMLSTRING);
                    FolderName = GetXmlValueString(abstracts, X_PATH);
                    Extension = GetXmlValueString(abstracts, X_IDENTIFIER);
                }
                else
                {
                    // The five-parameter Init cannot match this call, so it resolves to the
                    // inherited three-argument overload.
                    Init(ApplicationEndpoint.Unknown,
                              ApplicationEndpoint.Unknown,
                              DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown,
                          ApplicationEndpoint.Unknown,
                          DraneRenRemoteCmdResult.Fail);

            }
        }
    }
}
