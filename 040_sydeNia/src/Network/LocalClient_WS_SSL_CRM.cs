/*
 * Wraps another WebSocket client and forwards connection, sending and lifecycle calls to it, while
 * turning outgoing binary messages into JSON text frames. SendMessage reads the message header and
 * maps its command ID to a class name through MapCmdToClass.Map. It puts that name into the
 * assembly-qualified type template given to the constructor, then uses reflection to build the
 * message, load it from the buffer and ask it for JSON. The result is wrapped in an envelope with
 * routing fields and sent on the wrapped client as text; clients in raw mode skip all of this.
 */
using RenviVex;
using TeldaVik.TCP.Servers;
using TeldaVik.Utilities;

using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;

using ZalsaNex;

namespace sydeNia.Network
{
    class LocalClient_WS_SSL_CRM : ILocalClient, IWSLocalClient
    {
        private string _CRM_AssemblyQualifiedName = null;
        /// <summary>
        /// This field is static, so each new instance replaces the log callback used by every
        /// instance, including those already created.
        /// </summary>
        private static Action<LogMsgSource, string> _logMethod = null;

        #region ILocalClient Members

        public Socket socket { get; set; }
        public SslStream stream { get; set; }
        public NegotiateStream negStream { get; set; }
        public string remoteEndPoint { get; set; }
        public IIdentity Identity { get; set; }
        public object Token { get; set; }

        /// <summary>
        /// Pattern, timeout and data type have no storage of their own; they read and write the
        /// wrapped client, so changing them here changes it too.
        /// </summary>
        public short MessageCheckPattern {
            get {
                return lClient.MessageCheckPattern;
            }
            set {
                lClient.MessageCheckPattern = value;
            }
        }
        public int SendTimeout {
            get {
                return lClient.SendTimeout;
            }
            set {
                lClient.SendTimeout = value;
            }
        }
        public PendingBuffer2 MessageBuilder_PB { get; set; }
        public WSMessageBuilder MessageBuilder_WS { get; set; }
        public WSDataType DataType {
            get {
                // The wrapped client must also implement IWSLocalClient; otherwise the as-cast
                // yields null and this access throws NullReferenceException.
                return (WSDataType)(lClient as IWSLocalClient).DataType;
            }

            set {
                (lClient as IWSLocalClient).DataType = (WSDataType)value;
            }
        }

        public bool isValidClient { get; set; }
        public bool isValidHandShakeData { get; set; }
        public StringBuilder handShakeData { get; set; }
        public IEnumerable<byte> frames { get; set; }
        public byte frame_opcode { get; set; }


        #endregion
        #region Properties
        public ILocalClient lClient { get; set; }
        #endregion

        #region Constructors
        public LocalClient_WS_SSL_CRM(ILocalClient c, string CRM_AssemblyQualifiedName, Action<LogMsgSource, string> logMethod)
        {
            // lClient is assigned first because the MessageCheckPattern and DataType setters below
            // forward to it; since lClient is c, those two lines write c's own values back to c.
            lClient = c;
            _CRM_AssemblyQualifiedName = CRM_AssemblyQualifiedName;
            _logMethod = logMethod;
            remoteEndPoint = c.remoteEndPoint;
            MessageCheckPattern = c.MessageCheckPattern;
            DataType = (c as IWSLocalClient).DataType;
        }
        #endregion

        #region General Methods
        public void Dispose()
        {
            lClient.Dispose();
        }
        /// <summary>
        /// Clones the wrapped client and wraps the clone with the same type template and logger;
        /// Token is copied by reference, so both wrappers share the same token object.
        /// </summary>
        public void Clone(out ILocalClient clone)
        {
            ILocalClient client = null;
            lClient.Clone(out client);
            clone = new LocalClient_WS_SSL_CRM(client, _CRM_AssemblyQualifiedName, _logMethod);
            clone.remoteEndPoint = this.remoteEndPoint;
            clone.Token = Token;
            clone.MessageCheckPattern = MessageCheckPattern;
        }
        // this is the one that converts CRM and returns JSON:
        public bool SendMessage(byte[] buffer)
        {
            if (lClient != null)
                if (buffer != null)
                {
                    try
                    {
                        // Raw clients get the buffer unchanged; only other data types go through
                        // the conversion to JSON.
                        if (this.DataType == WSDataType.Raw)
                            return lClient.SendMessage(buffer);
                        MessageHeaderData mhd = MessageHeaderData.Factory.Create(buffer);
                        if (mhd != null)
                        {
                            string cmdName = "";
                            if (MapCmdToClass.Map.TryGetValue(mhd.CommandId, out cmdName))
                            {
                                // _CRM_AssemblyQualifiedName is a format string whose {0} receives
                                // the mapped class name. If the result names no loadable type,
                                // GetType returns null and CreateInstance throws, which the catch
                                // logs as a warning.
                                Type crmType = Type.GetType(String.Format(_CRM_AssemblyQualifiedName, cmdName));
                                object o = Activator.CreateInstance(crmType);
                                MethodInfo miInit = crmType.GetMethod("InitfromXml", new Type[] { typeof(byte[]), typeof(MessageHeaderData) });
                                MethodInfo miGetJSON = crmType.GetMethod("GetJSON");
                                string jsonData = "{}";
                                // InitfromXml fills the object from the buffer before GetJSON
                                // reads it; if the class lacks InitfromXml, the Invoke call throws
                                // and the catch turns that into false.
                                if (miGetJSON != null)
                                {
                                    miInit.Invoke(o, new object[] { buffer, mhd });
                                    jsonData = (string)miGetJSON.Invoke(o, new object[] { });
                                    if (!String.IsNullOrEmpty(jsonData))
                                    {
                                        string wrappedJsonData = "";
                                        //append the wrapping:
                                        {
                                            // jsonData is inserted as it is under innerMessage, so
                                            // it must already be a JSON value. For example, class
                                            // Foo, endpoints 2 and 5, users 10 and 20 and inner
                                            // {"a":1} give {"type":"CRM", "messageType":"Foo",
                                            // "sourceEndpoint":2, "destinationEndpoint":5,
                                            // "sourceUserId":10, "destinationUserId":20,
                                            // "innerMessage":{"a":1}}.
                                            wrappedJsonData = String.Format("\"type\":\"{0}\", \"messageType\":\"{1}\", \"sourceEndpoint\":{2}, " +
                                                "\"destinationEndpoint\":{3}, \"sourceUserId\":{4}, \"destinationUserId\":{5}, \"innerMessage\":{6}",
                                                "CRM", cmdName, (int)mhd.SourceEndpoint, (int)mhd.DestinationEndpoint, mhd.SourceUserID, 
                                                mhd.DestinationUserID, jsonData);
                                            wrappedJsonData = "{" + wrappedJsonData + "}";
                                        }
                                        byte[] buf = Encoding.UTF8.GetBytes(wrappedJsonData);
                                        // JSON goes out as a text frame, whatever frame type the client last sent.
                                        DataType = WSDataType.Text;
                                        return lClient.SendMessage(buf);
                                    }
                                } else
                                    Log(LogMsgSource.Error, "LocalClient_WS_SSL_CRM.SendMessage() failed. Message does not implement \"GetJSON()\": " + mhd.CommandId.ToString());
                            } else
                                Log(LogMsgSource.Error, "LocalClient_WS_SSL_CRM.SendMessage() failed. Message is not mapped: " + mhd.CommandId.ToString());
                        } else
                            Log(LogMsgSource.Warning, "LocalClient_WS_SSL_CRM.SendMessage() failed to create mhd");
                    }
                    catch (Exception e)
                    {
                        Log(LogMsgSource.Warning, "LocalClient_WS_SSL_CRM.SendMessage() threw exception:" + e.Message + ";" + e.StackTrace);
                    }
                }
            // A null client or buffer, or empty JSON, returns false here without logging; every
            // other failure is logged before reaching this line.
            return false;
        }

        public bool SendPong(byte[] pingdata)
        {
            return (lClient as IWSLocalClient).SendPong(pingdata);
        }
        public void Disconnect()
        {
            lClient.Disconnect();
        }
        public void EnqueueMessageTask(Task todo)
        {
            lClient.EnqueueMessageTask(todo);
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Skips logging when no callback was supplied, so a null logMethod is allowed.
        /// </summary>
        private void Log(LogMsgSource type, string message)
        {
            if (_logMethod != null)
                _logMethod(type, message);
        }
        #endregion
    }
}
