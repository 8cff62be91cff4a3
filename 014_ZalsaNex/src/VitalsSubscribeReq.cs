using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// Request to be sent the listed vital-sign types until unsubscribed; each type travels as its
    /// integer value in XML and JSON, as in GetVitalsDataReq.
    /// </summary>
    [Serializable]
    public class VitalsSubscribeReq : BaseMessage<VitalsSubscribeReq>
    {
        public List<VitalsDataType> vdTypes;

        public VitalsSubscribeReq()
        {
            CommandId = CapSureRemoteCmd.VitalsSubscribeReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            vdTypes = new List<VitalsDataType>();
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, List<VitalsDataType> types)
        {
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            vdTypes = types;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            return "{\"Types\":[" + string.Join(",", vdTypes.Select(t => (int)t)) + "]}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool bRet = false;
            try
            {
                int[] tt = ((dynamic)json_o).Types.ToObject<int[]>();
                vdTypes = tt.Select(t => (VitalsDataType)t).ToList();
                bRet = true;
            }
            catch (Exception)
            {
            }
            return bRet;
        }

        public override byte[] GetXml()
        {
            byte[] xmlPacket = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                if (vdTypes != null)
                {
                    foreach (VitalsDataType t in vdTypes)
                    {
                        AddXmlElementLevel2(ref doc, ref rootNode, X_TYPE, ((int)t).ToString());
                    }
                }
                xmlPacket = XmlDocument2ByteArray(doc);
            }
            catch
            {
                xmlPacket = null;
            }
            return xmlPacket;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.VitalsSubscribeReqCmd)
                {
                    StatusResultId = (CapSureRemoteCmdResult)GetXmlValueInt(abstracts, X_STATUS);
                    vdTypes = new List<VitalsDataType>();
                    foreach (XElement element in abstracts.Elements(X_TYPE))
                    {
                        int tmpType;
                        // Values that do not parse as int are skipped without failing the message.
                        if (int.TryParse(element.Value, out tmpType))
                        {
                            vdTypes.Add((VitalsDataType)tmpType);
                        }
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
}
