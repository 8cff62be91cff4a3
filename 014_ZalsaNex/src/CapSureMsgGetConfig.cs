/*
 * Defines request and response message classes that move between application endpoints: a file
 * name with its text contents, a binary configuration, a server address with port, and two
 * requests that carry no payload. Each constructor fixes the class's own CommandId, and Init fills
 * the endpoints and payload before the message is written out. GetXml writes an XML document under
 * the node returned by CreateInitialXml, and some classes also write and read a JSON string. On
 * the way in, InitfromXmlInternal reads the payload only when the incoming command matches the
 * class, and otherwise falls back to Unknown endpoints and a Fail result. Errors raised while
 * reading payload fields or building XML are caught inside those methods, so callers get false,
 * null or a failed state instead of an exception.
 */
using System;
using System.Web;
using System.Xml;

namespace ZalsaNex
{
    #region CapSureMsgGetConfig
    /// <summary>
    /// Request that carries one file name. Its JSON holds only fileName, while its XML also carries
    /// the command id and status.
    /// </summary>
    [Serializable]
    public class GetConfigReq : BaseMessage<GetConfigReq>
    {
        /// <summary>
        /// Sent as fileName in JSON and under X_FILENAME in XML. It starts as an empty string, not
        /// null.
        /// </summary>
        public string fileName;

        /// <summary>
        /// Fixing CommandId here is what lets XML written by GetXml pass the command check in
        /// InitfromXmlInternal on the receiving side.
        /// </summary>
        public GetConfigReq()
        {
            CommandId = CapSureRemoteCmd.GetConfigReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            fileName = "";
        }

        /// <summary>
        /// Unlike the requests that carry no payload, this Init does not touch StatusResultId, so
        /// the request keeps whatever status it already had.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string fn)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            fileName = fn;
        }

        /// <summary>
        /// Passes the instance to the inherited GetByteStream. Every class in this file does the
        /// same, so the transport format is decided there.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Example: a fileName of C:\cfg\a.xml is written as {"fileName":"C:\\cfg\\a.xml"}.
        /// </summary>
        public string GetJSON()
        {
            // fileName is escaped so that quotes, backslashes and control characters, such as in
            // a Windows path, still produce JSON that InitFromJSON can read.
            return String.Format("{{\"fileName\":\"{0}\"}}", HttpUtility.JavaScriptStringEncode(fileName));
        }

        /// <summary>
        /// Runs the base InitFromJSON first and ignores its result, then reads fileName. If that
        /// read or the cast to string throws, the exception is swallowed, false is returned and
        /// fileName keeps its previous value.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);

            bool retVal = false;
            try
            {
                fileName = (string)json_o.fileName;

                retVal = true;
            }
            catch (Exception)
            {

            }

            return retVal;
        }

        /// <summary>
        /// Writes the command id, the status and fileName, in that order. Any exception while
        /// building or converting the document returns null instead of a partial array, so callers
        /// must check for null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] retArray = null;

            XmlDocument xmlDocument = null;
            XmlNode xmlSRC_NODE = null;
            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlSRC_NODE);

                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_FILENAME, fileName);

                retArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                retArray = null;
            }
            return retArray;
        }

        /// <summary>
        /// CommandId is set from cmd before it is checked. Status and fileName are read only when
        /// cmd is GetConfigReqCmd. Any other command, or an exception from the XML readers, leads
        /// to the three-argument Init with Unknown endpoints and Fail. That call cannot bind to the
        /// string-taking Init declared above, because its third argument is a
        /// CapSureRemoteCmdResult.
        /// </summary>
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetConfigReqCmd)
                {
                    // Casting an int to an enum does not check the range. An unknown value such as
                    // 99 is therefore stored as (CapSureRemoteCmdResult)99 and is not rejected.
                    int ConvertStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)ConvertStatus;

                    fileName = GetXmlValueString(abstracts, X_FILENAME);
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

    /// <summary>
    /// Response that carries a status, a file name and the file's contents as text. fileData goes
    /// into XML under X_BYTES as a plain string, with no Base64 step, unlike GetECConfigResp.
    /// </summary>
    [Serializable]
    public class GetConfigResp : BaseMessage<GetConfigResp>
    {
        public string fileName;
        /// <summary>
        /// Text contents that go with fileName. It starts empty, and both decoders copy it as a
        /// string without converting it.
        /// </summary>
        public string fileData;

        public GetConfigResp()
        {
            CommandId = CapSureRemoteCmd.GetConfigRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            fileName = "";
            fileData = "";
        }

        /// <summary>
        /// Unlike the request's Init, this one also sets StatusResultId, so the caller picks the
        /// result code that is sent back.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            CapSureRemoteCmdResult statusResultId, string fn, string fd)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            fileName = fn;
            fileData = fd;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int iItem = (int)StatusResultId;
            // Result is written as the numeric enum value, and InitFromJSON casts it straight
            // back. Renumbering CapSureRemoteCmdResult therefore changes what older peers read.
            // fileName and fileData are escaped in the same way as in the request.
            return "{" + "\"Result\":" + iItem.ToString() + ",\"fileName\":\"" + HttpUtility.JavaScriptStringEncode(fileName) + "\",\"fileData\":\"" + HttpUtility.JavaScriptStringEncode(fileData) + "\"}";
        }

        /// <summary>
        /// Reads Result, fileName and fileData in that order inside one try block. If reading
        /// Result throws, both strings keep their old values. If only fileData fails, Result and
        /// fileName have already been updated. Either way the method returns false.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);

            bool retVal = false;
            try
            {
                StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                fileName = (string)json_o.fileName;
                fileData = (string)json_o.fileData;

                retVal = true;
            }
            catch (Exception)
            {

            }

            return retVal;
        }

        /// <summary>
        /// Uses the same layout as the request and adds X_BYTES, holding fileData, after fileName.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] retArray = null;

            XmlDocument xmlDocument = null;
            XmlNode xmlSRC_NODE = null;
            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlSRC_NODE);

                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_FILENAME, fileName);
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_BYTES, fileData);

                retArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                retArray = null;
            }
            return retArray;
        }

        /// <summary>
        /// Follows the same checks as the request, reading fileName and then fileData only for
        /// GetConfigRespCmd. An exception on fileData still triggers the Fail fallback, even though
        /// status and fileName were already set.
        /// </summary>
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetConfigRespCmd)
                {
                    int ConvertStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)ConvertStatus;

                    fileName = GetXmlValueString(abstracts, X_FILENAME);
                    fileData = GetXmlValueString(abstracts, X_BYTES);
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

    #region CapSureMsgGetECConfig
    /// <summary>
    /// Request that carries no payload. Only the command id and status travel in XML, and its JSON
    /// is an empty object.
    /// </summary>
    [Serializable]
    public class GetECConfigReq : BaseMessage<GetECConfigReq>
    {
        public GetECConfigReq()
        {
            CommandId = CapSureRemoteCmd.GetECConfigReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }
        /// <summary>
        /// Resets StatusResultId to NoStatus, because a request carries no outcome.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        /// <summary>
        /// Returns an empty object because there are no fields, and InitFromJSON accordingly reads
        /// nothing.
        /// </summary>
        public string GetJSON()
        {
            return "{}";
        }
        /// <summary>
        /// The try block is empty, so the method returns true whenever the base InitFromJSON
        /// returns without throwing.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);

            bool retVal = false;
            try
            {

                retVal = true;
            }
            catch (Exception)
            {

            }

            return retVal;
        }
        public override byte[] GetXml()
        {
            byte[] retArray = null;

            XmlDocument xmlDocument = null;
            XmlNode xmlSRC_NODE = null;
            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlSRC_NODE);
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_STATUS, StatusResultId2Str());

                retArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                retArray = null;
            }
            return retArray;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetECConfigReqCmd)
                {
                    int ConvertStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)ConvertStatus;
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
    /// <summary>
    /// Response that carries a binary configuration. JSON and XML both hold it as Base64 text, and
    /// only JSON adds URI escaping on top.
    /// </summary>
    [Serializable]
    public class GetECConfigResp : BaseMessage<GetECConfigResp>
    {
        /// <summary>
        /// Starts as an empty array. Both decoders reset it to empty before decoding, so bad Base64
        /// leaves it empty and not holding the previous contents.
        /// </summary>
        public byte[] configuration;
        public GetECConfigResp()
        {
            CommandId = CapSureRemoteCmd.GetECConfigRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            configuration = new byte[0];
        }

        /// <summary>
        /// The array is stored by reference, so later changes the caller makes to config show up in
        /// this message.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            CapSureRemoteCmdResult statusResultId, byte[] config)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            configuration = config;
            StatusResultId = statusResultId;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        /// <summary>
        /// Example: the bytes FB FF become the Base64 text +/8=, which is then escaped to
        /// %2B%2F8%3D in the output.
        /// </summary>
        public string GetJSON()
        {
            int iItem = (int)StatusResultId;
            string s = "";
            try
            {
                // ToBase64String throws on a null array. The catch leaves s empty, so a null
                // configuration is written as an empty string.
                s = Convert.ToBase64String(configuration);
            }
            catch
            {

            }
            // Escaping removes the characters + / = from the quoted value, and InitFromJSON
            // reverses it with UnescapeDataString before decoding.
            return "{" + "\"Result\":" + iItem.ToString() + ",\"configuration\":\"" + Uri.EscapeDataString(s ?? "") + "\"}";
        }

        /// <summary>
        /// A missing or null configuration becomes an empty string, which decodes to an empty
        /// array. Text that is not valid Base64 also leaves an empty array, yet the method still
        /// returns true, so a true result does not prove the bytes arrived.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);

            bool retVal = false;
            try
            {
                // Result is read before configuration, so a Result that cannot be cast skips the
                // decode and returns false with configuration unchanged.
                StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                string s = Uri.UnescapeDataString((string)(json_o.configuration ?? ""));
                configuration = new byte[0];
                try
                {
                    configuration = Convert.FromBase64String(s);
                }
                catch
                {

                }
                retVal = true;
            }
            catch (Exception)
            {

            }

            return retVal;
        }

        /// <summary>
        /// The XML form stores the plain Base64 text with no URI escaping. InitfromXmlInternal
        /// decodes it directly, and these characters need no escaping in XML.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] retArray = null;

            XmlDocument xmlDocument = null;
            XmlNode xmlSRC_NODE = null;
            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlSRC_NODE);

                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_STATUS, StatusResultId2Str());
                // Same null handling as GetJSON: a null array becomes an empty X_BYTES element
                // instead of aborting the whole document.
                string s = "";
                try
                {
                    s = Convert.ToBase64String(configuration);
                }
                catch
                {

                }
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_BYTES, s);

                retArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                retArray = null;
            }
            return retArray;
        }

        /// <summary>
        /// Reads the status first, then decodes X_BYTES. A decode failure is swallowed, so a
        /// message can hold a Success status with an empty configuration.
        /// </summary>
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetECConfigRespCmd)
                {
                    int ConvertStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)ConvertStatus;

                    string imageData = GetXmlValueString(abstracts, X_BYTES);
                    configuration = new byte[0];
                    try
                    {
                        configuration = Convert.FromBase64String(imageData);
                    }
                    catch
                    {

                    }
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

    #region CapSureMsgGetEncounterConnectServerConfig
    /// <summary>
    /// Request that carries no payload and has only the XML path: it defines no JSON methods.
    /// </summary>
    [Serializable]
    public class GetEncounterConnectServerConfigReq : BaseMessage<GetEncounterConnectServerConfigReq>
    {
        public GetEncounterConnectServerConfigReq()
        {
            CommandId = CapSureRemoteCmd.GetEncounterConnectServerConfigReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// Clears the status to NoStatus, as the other requests without a payload do.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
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
            byte[] retArray = null;

            XmlDocument xmlDocument = null;
            XmlNode xmlSRC_NODE = null;
            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlSRC_NODE);
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_STATUS, StatusResultId2Str());

                retArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                retArray = null;
            }
            return retArray;
        }
        /// <summary>
        /// Accepts only GetEncounterConnectServerConfigReqCmd. Anything else leads to Unknown
        /// endpoints and Fail.
        /// </summary>
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetEncounterConnectServerConfigReqCmd)
                {
                    int ConvertStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)ConvertStatus;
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
    /// <summary>
    /// Response that carries a server address string and a port number, exchanged through XML only.
    /// </summary>
    [Serializable]
    public class GetEncounterConnectServerConfigResp : BaseMessage<GetEncounterConnectServerConfigResp>
    {
        /// <summary>
        /// Address text, taken as given and with no format check. It starts empty.
        /// </summary>
        public string _serverIpUrl;
        /// <summary>
        /// Starts at 0, which is also what a freshly constructed response reports if Init is never
        /// called.
        /// </summary>
        public int _serverPort;

        public GetEncounterConnectServerConfigResp()
        {
            CommandId = CapSureRemoteCmd.GetEncounterConnectServerConfigRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _serverIpUrl = "";
            _serverPort = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            CapSureRemoteCmdResult statusResultId, string serverIpUrl, int serverPort)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _serverIpUrl = serverIpUrl;
            _serverPort = serverPort;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] retArray = null;

            XmlDocument xmlDocument = null;
            XmlNode xmlSRC_NODE = null;
            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlSRC_NODE);

                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_SERVERIP, _serverIpUrl);
                // _serverPort is an int here, so this call binds to an AddXmlElementLevel2
                // overload that takes an int. It is read back with GetXmlValueInt.
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_SERVERPORT, _serverPort);

                retArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                retArray = null;
            }
            return retArray;
        }

        /// <summary>
        /// Reads the status, address and port in that order, only for
        /// GetEncounterConnectServerConfigRespCmd.
        /// </summary>
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetEncounterConnectServerConfigRespCmd)
                {
                    int ConvertStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)ConvertStatus;

                    _serverIpUrl = GetXmlValueString(abstracts, X_SERVERIP);
                    // If GetXmlValueInt throws on the port, the outer catch switches the whole
                    // message to Fail, even though the status and _serverIpUrl were already filled
                    // in.
                    _serverPort = GetXmlValueInt(abstracts, X_SERVERPORT);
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

    #region CapSureMsgGetEncryptedMachineIdStr
    /// <summary>
    /// Request that carries no payload. Only the command id and status are written.
    /// </summary>
    [Serializable]
    public class GetEncryptedMachineIdStrReq : BaseMessage<GetEncryptedMachineIdStrReq>
    {
        public GetEncryptedMachineIdStrReq()
        {
            CommandId = CapSureRemoteCmd.GetEncryptedMachineIdStrReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// Sets StatusResultId to NoStatus along with the endpoints.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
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
            byte[] retArray = null;

            XmlDocument xmlDocument = null;
            XmlNode xmlSRC_NODE = null;
            try
            {
                CreateInitialXml(ref xmlDocument, ref xmlSRC_NODE);
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref xmlSRC_NODE, X_STATUS, StatusResultId2Str());

                retArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                retArray = null;
            }
            return retArray;
        }
        /// <summary>
        /// Reads the status only when cmd matches GetEncryptedMachineIdStrReqCmd. A mismatch or an
        /// exception leads to the Unknown/Fail fallback.
        /// </summary>
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetEncryptedMachineIdStrReqCmd)
                {
                    int ConvertStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)ConvertStatus;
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
