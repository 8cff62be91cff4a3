/*
 * Builds and parses the request that asks for the audio devices of one ClearSteth audio type,
 * which defaults to Input. A sender fills it through Init and serializes it with GetXml or
 * GetJSON. A receiver restores it through InitfromXmlInternal or InitFromJSON. The audio type
 * travels as its integer enum value in both formats, and the XML also carries the command id and
 * status.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetClearStethAudioDeviceListReq : BaseMessage<GetClearStethAudioDeviceListReq>
    {
        /// <summary>
        /// Which audio type is asked for; it stays Input until Init or a parser changes it.
        /// </summary>
        public ClearStethAudioType _audioType;
        public GetClearStethAudioDeviceListReq()
        {
            CommandId = CapSureRemoteCmd.GetClearStethAudioDeviceListReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _audioType = ClearStethAudioType.Input;
        }
        /// <summary>
        /// Sets the status to NoStatus, because a fresh request has no result yet; the endpoints
        /// and audio type come from the caller.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ClearStethAudioType audioType)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            _audioType = audioType;
        }
        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }
        /// <summary>
        /// Writes the enum as its integer, so the XML reader can cast the value from GetXmlValueInt
        /// straight back to ClearStethAudioType.
        /// </summary>
        private string ClearStethAudioType2Str(ClearStethAudioType audioType)
        {
           return ((int)audioType).ToString();
        }
        /// <summary>
        /// Yields only the audio type, for example {"AudioType":1} when the field holds the value
        /// 1.
        /// </summary>
        public string GetJSON()
        {
            int audioType = (int)_audioType;

            return "{\"AudioType\":" + audioType +
                "}";
        }

        /// <summary>
        /// The base call runs first. If AudioType is missing or can't be converted, the exception
        /// is caught, the field keeps its old value and false is returned.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ret = false;
            try
            {
                _audioType = (ClearStethAudioType)json_o.AudioType;
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Any exception while building makes the result null instead of passing the exception on,
        /// so callers must check for null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] retVal = null;
            XmlDocument root = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref root, ref commandNode);                                                // Create the Initial structure for the XML

                AddXmlElementLevel2(ref root, ref commandNode, X_COMMAND_ID, CommandId2Str());           // populate the command element
                AddXmlElementLevel2(ref root, ref commandNode, X_STATUS, StatusResultId2Str());          // populate the Status element
                AddXmlElementLevel2(ref root, ref commandNode, X_AUDIOTYPE, ClearStethAudioType2Str(_audioType));  // populate the audioType status element
                retVal = XmlDocument2ByteArray(root);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;               // should already be set to get to this code. 

                if (CommandId == CapSureRemoteCmd.GetClearStethAudioDeviceListReqCmd)
                {
                    // Status is read outside the inner try, so a status read that throws reaches
                    // the outer catch. An audio type read that throws only falls back to Input
                    // below.
                    int tempValue = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)tempValue;
                    try
                    {
                        _audioType = (ClearStethAudioType)GetXmlValueInt(abstracts, X_AUDIOTYPE);
                    }
                    catch
                    {
                        _audioType = ClearStethAudioType.Input;
                    }
                }
                else
                {
                    // A command id other than this request's resets the message through a
                    // three-argument Init with Unknown endpoints and a Fail result.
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
