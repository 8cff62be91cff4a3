/*
 * Carries the reply to the device list request: the audio type that was asked for, plus the names
 * of the matching devices. GetXml writes the command id, status and audio type, then one list
 * element that holds one device name element per entry. InitfromXmlInternal reads the same shape
 * back. JSON output covers only the audio type, and JSON input is refused.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;

namespace ZalsaNex
{
    [Serializable]
    public class GetClearStethAudioDeviceListResp : BaseMessage<GetClearStethAudioDeviceListResp>
    {
        public ClearStethAudioType _audioType;
        /// <summary>
        /// Null until Init or a parsed list element sets it, because the constructor leaves it
        /// unset.
        /// </summary>
        public List<string> _DeviceList;
        public GetClearStethAudioDeviceListResp()
        {
            CommandId = CapSureRemoteCmd.GetClearStethAudioDeviceListRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _audioType = ClearStethAudioType.Input;
        }
        /// <summary>
        /// Keeps the caller's list object itself rather than a copy, so later changes to that list
        /// show up when the message is serialized.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ClearStethAudioType audioType, List<string> DeviceList)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            _audioType = audioType;
            _DeviceList = DeviceList;
        }
        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }
        private string ClearStethAudioType2Str(ClearStethAudioType audioType)
        {
            return ((int)audioType).ToString();
        }
        /// <summary>
        /// Only the audio type is written, so the device names appear only in the XML form.
        /// </summary>
        public string GetJSON()
        {
            int audioTYpe = (int)_audioType;

            return "{\"AudioType\":" + audioTYpe +
                "}";
        }

        /// <summary>
        /// Always returns false without reading json_o, so this response can't be rebuilt from
        /// JSON.
        /// </summary>
        public override bool InitFromJSON(Object json_o)
        {
            return false;
        }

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
                AddXmlElementLevel2(ref root, ref commandNode, X_AUDIOTYPE, ClearStethAudioType2Str(_audioType));  // populate the audioTYpe status element

                // Adds the device list after the scalar elements; the reader finds it by element
                // name.
                AddDevices(ref root, ref commandNode);
                retVal = XmlDocument2ByteArray(root);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        /// <summary>
        /// The list element is appended even when the list is null or empty, so the output always
        /// holds exactly one list element, possibly with no children. Three names give three device
        /// name children, in list order.
        /// </summary>
        private void AddDevices(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode listNode = doc.CreateElement(X_LIST);

            if (_DeviceList != null)
            {
                if (_DeviceList.Count > 0)
                {
                    foreach (string dev in _DeviceList)
                    {
                        XmlNode _deviceNameNode = doc.CreateElement(X_DEVICENAME);
                        _deviceNameNode.AppendChild(doc.CreateTextNode(dev));
                        listNode.AppendChild(_deviceNameNode);
                    }
                }
            }

            commandNode.AppendChild(listNode);
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;               // should already be set to get to this code.

                if (CommandId == CapSureRemoteCmd.GetClearStethAudioDeviceListRespCmd)
                {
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
                    // Exactly one list element is required. Zero or several leave _DeviceList as
                    // it was, and it may still be null.
                    XElement[] listElementsArray = abstracts.Elements(X_LIST).Select(el => el).ToArray();
                    if (listElementsArray.Length == 1)
                    {
                        GetAppCol(ref listElementsArray[0]);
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
        /// <summary>
        /// Replaces the list with a new one filled from the text of each device name child, in
        /// document order; duplicates and empty names are kept.
        /// </summary>
        private void GetAppCol(ref XElement listNode)
        {
            _DeviceList = null;
            _DeviceList = new List<string>();
            IEnumerable<XElement> nameElements = listNode.Elements(X_DEVICENAME).Select(el => el);
            foreach (XElement element in nameElements)
            {
                _DeviceList.Add(element.Value);
            }
        }
    }
}
