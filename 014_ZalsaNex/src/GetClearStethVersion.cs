/*
 * Defines the request and response pair for a version query; both are converted to and from XML
 * through the BaseMessage helpers. The request carries only its command id and status. The
 * response adds a version string, a TURN servers string, a waiting flag and a
 * concurrent-connection flag. Each class sets its own command id in the constructor, and
 * InitfromXmlInternal reads fields back only when the incoming command equals that id. The
 * response also has a JSON form that URI-escapes its two strings on output and unescapes them on
 * input.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace ZalsaNex
{
    #region GetClearStethVersionReq

    [Serializable()]
    public class GetClearStethVersionReq : BaseMessage<GetClearStethVersionReq>
    {
        public GetClearStethVersionReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.GetClearStethVersionReqCmd;
        }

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

        public string GetJSON()
        {
            return @"{}";
        }

        public override bool InitFromJSON(Object json_o)
        {
            // The base handles its part of the JSON first. This class then returns true without
            // reading any field of its own.
            base.InitFromJSON(json_o);

            bool ret = false;
            try
            {
                ret = true;
            }
            catch (Exception e)
            {

            }

            return ret;
        }

        #region XML

        public override byte[] GetXml()
        {
            byte[] d = null;
            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());

                d = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // On any exception the method returns null, so callers must check for null rather
                // than expect a partial document.
                d = null;
            }

            return d;
        }


        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // A matching id reads only the status. A different id, or an exception from the
                // read, goes to the three-argument Init with Unknown endpoints and Fail.
                if (CommandId == CapSureRemoteCmd.GetClearStethVersionReqCmd)
                {
                    // GetClearStethVersionReqCmd

                    int s = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)s;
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
        #endregion
    }
    #endregion

    #region GetClearStethVersionResp

    [Serializable()]
    public class GetClearStethVersionResp : BaseMessage<GetClearStethVersionResp>
    {
        public bool _Waiting;
        public bool _ConcurrentConnectionEnabled;
        public string _version = "";
        public string _TURNServers = "";

        public GetClearStethVersionResp()
        {
            CommandId = CapSureRemoteCmd.GetClearStethVersionRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _version = "";
            _TURNServers = "";
            // _ConcurrentConnectionEnabled is not set here, so it keeps the bool default of false.
            _Waiting = false;
        }

        /// <summary>
        /// Sets every field at once. A null version or TURNServers is stored as given and is not
        /// replaced with "".
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            CapSureRemoteCmdResult statusResultId, string version, string TURNServers,
            bool Waiting, bool concurrentConnectionEnabled)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _version = version;
            _TURNServers = TURNServers;
            _Waiting = Waiting;
            _ConcurrentConnectionEnabled = concurrentConnectionEnabled;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The status goes into the JSON as its numeric enum value. For example, an underlying
            // value of 2 writes "Result":2.
            int r = (int)(CapSureRemoteCmdResult)(StatusResultId);

            // The two strings are escaped with Uri.EscapeDataString, so quotes and spaces cannot
            // break the JSON. For example, "1.2 beta" becomes "1.2%20beta". concurrentConn is
            // written as a quoted "True" or "False". waiting is written as a bare lowercase true
            // or false.
            string d = "{\"Result\":" + r.ToString()
                + ",\"version\":\"" + System.Uri.EscapeDataString(_version)
                + "\",\"turnServers\":\"" + System.Uri.EscapeDataString(_TURNServers)
                + "\",\"concurrentConn\":\"" + _ConcurrentConnectionEnabled.ToString()
                + "\",\"waiting\":" + _Waiting.ToString().ToLower()
                + "}";

            return d;
        }

        public override bool InitFromJSON(Object json_o)
        {
            // The base reads its part first. The fields below are then read from the same dynamic
            // object.
            base.InitFromJSON(json_o);

            bool ret = false;
            try
            {
                dynamic jd = json_o;
                StatusResultId = (CapSureRemoteCmdResult)jd.Result;

                // A missing or null string falls back to "" before unescaping, which reverses the
                // escaping done in GetJSON.
                _version = System.Uri.UnescapeDataString(((string)jd.version) ?? "");
                _TURNServers = System.Uri.UnescapeDataString(((string)jd.turnServers) ?? "");
                // waiting is read without a null check. If reading it throws, the method returns
                // false, and any fields assigned before that point keep their new values.
                _Waiting = (bool)jd.waiting;

                // concurrentConn is optional. When it is absent, the previous value of
                // _ConcurrentConnectionEnabled is left unchanged.
                if (jd.concurrentConn != null)
                {
                    _ConcurrentConnectionEnabled = (bool)jd.concurrentConn;
                }

                ret = true;
            }
            catch (Exception e)
            {

            }

            return ret;
        }

        #region XML

        public override byte[] GetXml()
        {
            byte[] d = null;
            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_VERSION, _version);
                AddXmlElementLevel2(ref doc, ref root, X_TURNSERVERS, _TURNServers);
                // The two flags go through the AddXmlElementLevel2 overload that takes a bool. The
                // strings are passed as they are.
                AddXmlElementLevel2(ref doc, ref root, X_WAITING, _Waiting);
                AddXmlElementLevel2(ref doc, ref root, X_CONCURRENTCONN, _ConcurrentConnectionEnabled);

                d = XmlDocument2ByteArray(doc);
            }
            catch
            {
                d = null;
            }

            return d;
        }


        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // All four payload fields are read only for the response's own command id. Any
                // other id, or an exception from a read, goes to the Fail reset with Unknown
                // endpoints.
                if (CommandId == CapSureRemoteCmd.GetClearStethVersionRespCmd)
                {
                    // GetClearStethVersionRespCmd

                    int s = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)s;

                    _version = GetXmlValueString(abstracts, X_VERSION);
                    _TURNServers = GetXmlValueString(abstracts, X_TURNSERVERS);
                    _Waiting = GetXmlValueBool(abstracts, X_WAITING);
                    _ConcurrentConnectionEnabled = GetXmlValueBool(abstracts, X_CONCURRENTCONN);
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
        #endregion
    }
    #endregion
}
