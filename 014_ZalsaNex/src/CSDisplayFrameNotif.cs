using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace ZalsaNex
{
    /// <summary>
    /// One frame of the stethoscope waveform as drawn by 053 MercuryControl, the points in order,
    /// written comma-separated.
    /// </summary>
    [Serializable]
    public class CSDisplayFrameNotif : BaseMessage<CSDisplayFrameNotif>
    {
        public List<decimal> _points = new List<decimal>();

        public CSDisplayFrameNotif()
        {
            CommandId = CapSureRemoteCmd.CSDisplayFrameNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, List<decimal> points)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _points = points;
            StatusResultId = CapSureRemoteCmdResult.Success;
        }

        public override byte[] GetTransportByteStream()
        { return GetByteStream(this); }

        public override byte[] GetXml()
        {
            byte[] retXml = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_VALUE,
                    string.Join(",", _points.ConvertAll(p => p.ToString(CultureInfo.InvariantCulture))));
                retXml = XmlDocument2ByteArray(doc);
            }
            catch
            { retXml = null; }
            return retXml;
        }
    }
}
