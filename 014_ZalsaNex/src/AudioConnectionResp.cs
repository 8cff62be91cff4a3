/*
 * Carries the reply to an audio connection request: a status result, public and private IP/port
 * pairs, a TCP channel type integer and a connection type. The same fields travel in two formats.
 * GetJSON and InitFromJSON handle hand-built JSON, and GetXml and InitfromXmlInternal handle XML.
 * Each writer and its reader must use the same keys, or a message will not survive a round trip.
 * Callers either build the reply with the constructor defaults and then call Init, or let the base
 * parsing fill it.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable()]
    public class AudioConnectionResp : BaseMessage<AudioConnectionResp>
    {
        public string _publicIp;
        public int _publicPort;
        public string _privateIp;
        public int _privatePort;
        public int _tcpChannelType;
        /// <summary>
        /// Defaults to P2P both here and in Init's optional parameter, so a caller that omits it
        /// gets a P2P reply.
        /// </summary>
        public AudioConnectionType _connectionType;


        public AudioConnectionResp()
        {
            // The command id is fixed here, but InitfromXmlInternal overwrites it with whatever
            // command the parsed XML carries.
            CommandId = CapSureRemoteCmd.AudioConnectionRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;            
            _publicIp = "";
            _publicPort = 0;
            _privateIp = "";
            _privatePort = 0;
            _tcpChannelType = (int)0;
            _connectionType = AudioConnectionType.P2P;
        }


        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
                         CapSureRemoteCmdResult statusResultId, string publicIp, int publicPort, string privateIp, int privatePort, int tcpChannelType, AudioConnectionType connectionType = AudioConnectionType.P2P)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _publicIp = publicIp;
            _publicPort = publicPort;
            _privateIp = privateIp;
            _privatePort = privatePort;
            _tcpChannelType = tcpChannelType;
            _connectionType = connectionType;
        }


        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }


        public string GetJSON()
        {
            int connTypeVal = (int)_connectionType;
            var jsonStr = "{\"Result\":" + (int)StatusResultId + ",\"publicIp\":\"" + Uri.EscapeDataString(_publicIp) + 
                "\",\"publicPort\":" + _publicPort + ",\"privateIp\":\"" + Uri.EscapeDataString(_privateIp) + 
                "\",\"privatePort\":" + _privatePort + ",\"tcpChannelType\":" + _tcpChannelType +"" +
                ",\"connectionType\":" + connTypeVal + "}";
            return jsonStr;
        }


        public override bool InitFromJSON(object json_o)
        {
            // The base result is discarded, so only the field reads below decide the return value.
            base.InitFromJSON(json_o);
            bool bRetVal = false;
            try
            {
                // Fields are assigned in order. If a later key is missing or fails to convert, the
                // catch returns false with the earlier fields already overwritten. A null IP value
                // becomes an empty string before unescaping.
                dynamic json = json_o;
                StatusResultId = (CapSureRemoteCmdResult)json.Result;
                _publicIp = Uri.UnescapeDataString((string)json.publicIp ?? "");
                _publicPort = (int)json.publicPort;
                _privateIp = Uri.UnescapeDataString((string)json.privateIp ?? "");
                _privatePort = (int)json.privatePort;
                _tcpChannelType = (int)json.tcpChannelType;
                _connectionType = (AudioConnectionType)json.connectionType;
                bRetVal = true;
            }
            catch (Exception ex)
            {
                ;
            }
            return (bRetVal);
        }





        #region "Xml Initialization Routines"


        /// <summary>
        /// Writes the enum as its decimal number so InitfromXmlInternal can read it back with
        /// GetXmlValueInt.
        /// </summary>
        private string AudioConnectionType2Str(AudioConnectionType connType)
        {
            var int_str = ((int) connType).ToString();
            return int_str;
        }


        public override byte[] GetXml()
        {
            byte[] pArry = null;
            //
            XmlDocument xmlDoc = null;
            XmlNode root = null;
            //
            try
            {
                // An exception at any step leaves pArry null, so callers get null rather than a
                // partial document.
                CreateInitialXml(ref xmlDoc, ref root);
                AddXmlElementLevel2(ref xmlDoc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref root, X_STATUS, StatusResultId2Str()); 
                AddXmlElementLevel2(ref xmlDoc, ref root, X_PUBLICIP, _publicIp);
                AddXmlElementLevel2(ref xmlDoc, ref root, X_PUBLICPORT, _publicPort);
                AddXmlElementLevel2(ref xmlDoc, ref root, X_PRIVATEIP, _privateIp);
                AddXmlElementLevel2(ref xmlDoc, ref root, X_PRIVATEPORT, _privatePort);
                AddXmlElementLevel2(ref xmlDoc, ref root, X_AUDIO_CHAN_TYPE, _tcpChannelType);
                AddXmlElementLevel2(ref xmlDoc, ref root, X_CONNECTIONTYPE, AudioConnectionType2Str(_connectionType));
                pArry = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                pArry = null;
            }
            return (pArry);
        }


        override protected void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId is set from cmd before the check, and the payload fields are only read
                // when cmd is this reply's command.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.AudioConnectionRespCmd)
                {
                    int temp = GetXmlValueInt(abstracts, X_STATUS);
                    // The integer is cast without a range check, so a number that names no defined
                    // result is still accepted.
                    StatusResultId = (CapSureRemoteCmdResult)temp;
                    _publicIp = GetXmlValueString(abstracts, X_PUBLICIP);
                    _publicPort = GetXmlValueInt(abstracts, X_PUBLICPORT);
                    _privateIp = GetXmlValueString(abstracts, X_PRIVATEIP);
                    _privatePort = GetXmlValueInt(abstracts, X_PRIVATEPORT);
                    _tcpChannelType = GetXmlValueInt(abstracts, X_AUDIO_CHAN_TYPE);
                    _connectionType = (AudioConnectionType)GetXmlValueInt(abstracts, X_CONNECTIONTYPE);
                }
                else
                {
                    // A mismatched command resets the endpoints to Unknown with a Fail result
                    // through the three-argument Init overload.
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A parse or conversion error takes the same Fail path as a wrong command.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
        #endregion
    }
}
