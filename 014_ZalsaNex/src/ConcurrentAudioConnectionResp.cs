/*
 * Carries the reply to a concurrent audio connection request: a result status plus a public and a
 * private IP and port pair. The object is filled by Init or by one of two readers, InitFromJSON
 * for the text GetJSON writes and InitfromXmlInternal for the XML GetXml builds, so field names on
 * the write and read sides must match. GetTransportByteStream passes the whole object to the
 * shared GetByteStream helper. Both XML paths swallow exceptions: GetXml returns null and the
 * reader falls back to a Fail status.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class ConcurrentAudioConnectionResp : BaseMessage<ConcurrentAudioConnectionResp>
    {
        /// <summary>
        /// Strings start empty and ports at zero so GetJSON and GetXml have values even if Init is
        /// never called; Uri.EscapeDataString throws on a null string.
        /// </summary>
        public ConcurrentAudioConnectionResp()
        {
            CommandId = DraneRenRemoteCmd.ConcurrentAudioConnectionRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _publicIp = "";
            _publicPort = 0;
            _privateIp = "";
            _privatePort = 0;
        }

        /// <summary>
        /// Sets every field in one call and stores the strings as given, so callers should pass
        /// non-null IPs because GetJSON escapes them.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, 
            DraneRenRemoteCmdResult statusResultId,
            string publicIp, int publicPort, string privateIp, int privatePort)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _publicIp = publicIp;
            _publicPort = publicPort;
            _privateIp = privateIp;
            _privatePort = privatePort;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Builds the JSON by concatenation: Result is the status as an integer, the IPs are
            // percent-escaped so quotes or spaces cannot break the text (a space becomes %20), and
            // ports go out as bare numbers such as 5000.
            return "{\"Result\":" + (int)StatusResultId + ",\"publicIp\":\"" + 
                Uri.EscapeDataString(_publicIp) + "\"" +
                ",\"publicPort\":" + _publicPort + ",\"privateIp\":\"" + 
                Uri.EscapeDataString(_privateIp) + 
                "\"" + ",\"privatePort\":" + _privatePort + "}";
        }
        public override bool InitFromJSON(dynamic json_o)
        {
            // Base fields are read first and its return value is ignored; only the reads below
            // decide the result.
            base.InitFromJSON((object)json_o);

            bool status = false;
            try
            {
                dynamic jo = json_o;
                StatusResultId = (DraneRenRemoteCmdResult)jo.Result;
                // A null IP becomes an empty string before unescaping, which reverses the escaping
                // done in GetJSON.
                _publicIp = Uri.UnescapeDataString((string)(jo.publicIp) ?? "");
                _publicPort = (int)jo.publicPort;
                _privateIp = Uri.UnescapeDataString((string)(jo.privateIp) ?? "");
                _privatePort = (int)jo.privatePort;
                status = true;
            }
            catch (Exception )
            {
            }
            // A failed cast leaves status false, while fields assigned before the failure keep
            // their new values.
            return status;
        }

        private string AudioConnectionType2Str(AudioConnectionType connType)
        {
            return ((int)connType).ToString();
        }
        public override byte[] GetXml()
        {
            byte[] byteArrayOut = null;
            XmlDocument messageDoc = null;
            XmlNode froot = null;
            try
            {
                CreateInitialXml(ref messageDoc, ref froot);
                AddXmlElementLevel2(ref messageDoc, ref froot, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref messageDoc, ref froot, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref messageDoc, ref froot, X_PUBLICIP, _publicIp);
                AddXmlElementLevel2(ref messageDoc, ref froot, X_PUBLICPORT, _publicPort);
                AddXmlElementLevel2(ref messageDoc, ref froot, X_PRIVATEIP, _privateIp);
                AddXmlElementLevel2(ref messageDoc, ref froot, X_PRIVATEPORT, _privatePort);

                byteArrayOut = XmlDocument2ByteArray(messageDoc);
            }
            catch
            {
                byteArrayOut = null;
            }
            return byteArrayOut;
        }
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Fields are read only when the command id matches this message; any other id, or
                // a read that throws, resets through the three-argument Init with Unknown
                // endpoints and a Fail status.
                if (CommandId == DraneRenRemoteCmd.ConcurrentAudioConnectionRespCmd)
                {
                    int statusId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)statusId;

                    _publicIp = GetXmlValueString(abstracts, X_PUBLICIP);
                    _publicPort = GetXmlValueInt(abstracts, X_PUBLICPORT);
                    _privateIp = GetXmlValueString(abstracts, X_PRIVATEIP);
                    _privatePort = GetXmlValueInt(abstracts, X_PRIVATEPORT);
                }
                else
                {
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


        public string _publicIp;
        public int _publicPort;
        public string _privateIp;
        public int _privatePort;
    }
}
