/*
 * Carries one message saying whether an audio connection is established, plus an integer channel
 * type and a status result, and converts it to and from a transport byte stream, a hand-built JSON
 * string and XML. The constructor sets the command id and unknown endpoints, and Init then fills
 * the endpoints and payload and resets the status to NoStatus. GetXml and InitfromXmlInternal use
 * the same element keys for the status, the flag and the channel type.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class AudioConnectionEstabMsg : BaseMessage<AudioConnectionEstabMsg>
    {

        public bool _connectionEstablished;
        public int _ChannelType;

        public AudioConnectionEstabMsg()
        {
            CommandId = CapSureRemoteCmd.AudioConnectionEstabMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _connectionEstablished = false;
            _ChannelType = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool connectionEstablished, int ChannelType)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            _connectionEstablished = connectionEstablished;
            _ChannelType = ChannelType;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int status = (int)StatusResultId;
            // Convert.ToString on a bool gives "True" or "False", so ToLower is needed for JSON
            // literals; for example status 1, flag true and channel type 2 give
            // {"Result":1,"connectionEstablished":true,"channelType":2}.
            string jsonMsg = "{\"Result\":" + status
                                 + ",\"connectionEstablished\":" + Convert.ToString(_connectionEstablished).ToLower()
                                  + ",\"channelType\":" + _ChannelType + "}";
            return jsonMsg;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // The base call runs first so the shared fields are read before this message's own
            // members.
            base.InitFromJSON((object)json_o);
            bool bValid = false;

            // A missing member or a failed cast drops into the empty catch and the method returns
            // false, but fields assigned before the failing line keep their new values.
            try
            {
                StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                _connectionEstablished = (bool)json_o.connectionEstablished;
                _ChannelType = (int)json_o.channelType;
                bValid = true;
            }
            catch (Exception)
            {
            }

            return bValid;
        }

        public override byte[] GetXml()
        {
            byte[] byteArray = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlNode = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlNode);
                AddXmlElementLevel2(ref xmlDoc, ref xmlNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlNode, X_AUDIO_CONNECTION_ESTAB, _connectionEstablished);
                AddXmlElementLevel2(ref xmlDoc, ref xmlNode, X_AUDIO_CHAN_TYPE, _ChannelType);

                byteArray = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any failure while building or serialising returns null instead of throwing, so
                // callers must check for null.
                byteArray = null;
            }
            return byteArray;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // The payload is read only when the command id matches this message type; a
                // mismatch, or an exception while reading, calls Init with unknown endpoints and
                // Fail instead.
                if (CommandId == CapSureRemoteCmd.AudioConnectionEstabMsgCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    _connectionEstablished = GetXmlValueBool(abstracts, X_AUDIO_CONNECTION_ESTAB);
                    _ChannelType = GetXmlValueInt(abstracts, X_AUDIO_CHAN_TYPE);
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
}
