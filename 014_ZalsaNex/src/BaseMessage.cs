using System;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// Base of every message; T is the message class itself. A message travels as a header
    /// (MessageHeaderData: command, endpoints, IsXml) followed by its body, which is one of:
    /// the XML document of GetXml (IsXml set), the BinaryFormatter stream of GetByteStream
    /// (a TransportMessage holding the message), or the raw bytes of GetByteArrayEncapsulation.
    /// Endpoints travel only in the header, never in the XML body.
    /// </summary>
    [Serializable]
    public abstract partial class BaseMessage<T>
    {
        public CapSureRemoteCmd CommandId { get; set; }
        public CapSureRemoteCmdResult StatusResultId { get; set; }
        public ApplicationEndpoint SourceEndpoint { get; set; }
        public ApplicationEndpoint DestinationEndpoint { get; set; }
        private string transactionID;

        /// <summary>
        /// A header (latest version) holding the current command and endpoints.
        /// </summary>
        protected MessageHeaderData messageHeader
        {
            get
            {
                MessageHeaderData mhd = MessageHeaderData.Factory.Create(MessageHeaderData.MHDVersions.Latest);
                mhd.CommandId = CommandId;
                mhd.SourceEndpoint = SourceEndpoint;
                mhd.DestinationEndpoint = DestinationEndpoint;
                return mhd;
            }
        }

        public abstract byte[] GetTransportByteStream();

        public virtual byte[] GetXml() { return null; }

        protected virtual void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd) { }

        public virtual bool InitFromJSON(object json_o) { return true; }

        public virtual void SetTransactionID(string ID) { transactionID = ID; }

        public virtual byte[] GetByteArrayEncapsulation() { return null; }

        protected virtual void InitfromByteArrayEncapsulationInternal(byte[] bArray, CapSureRemoteCmd cmd) { }

        public virtual void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ErrorReportEnum errorReport)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
        }

        public CapSureRemoteCmdResult GetStatusResult()
        {
            return StatusResultId;
        }

        #region receiving

        /// <summary>
        /// msg is a whole message as received (header included), mhd its parsed header. The
        /// endpoints come from the header; a body that is not XML marks the message failed.
        /// </summary>
        public void InitfromXml(byte[] msg, MessageHeaderData mhd)
        {
            SourceEndpoint = mhd.SourceEndpoint;
            DestinationEndpoint = mhd.DestinationEndpoint;
            XElement abstracts;
            if (ParseXml(msg, mhd.HeaderLength, out abstracts))
                InitfromXmlInternal(abstracts, mhd.CommandId);
            else
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
        }

        /// <summary>
        /// Reverses GetByteStream: unwraps the TransportMessage after the header, then reads its
        /// payload as T.
        /// </summary>
        public virtual T GetObjectInstance(byte[] msg, MessageHeaderData mhd)
        {
            TransportMessage myTransportMessage = SerializeMessage<TransportMessage>.ByteArray2Object(Body(msg, mhd.HeaderLength));
            return SerializeMessage<T>.ByteArray2Object(myTransportMessage.Obj);
        }

        public void InitfromByteArrayEncapsulation(byte[] msg, MessageHeaderData mhd)
        {
            SourceEndpoint = mhd.SourceEndpoint;
            DestinationEndpoint = mhd.DestinationEndpoint;
            InitfromByteArrayEncapsulationInternal(Body(msg, mhd.HeaderLength), mhd.CommandId);
        }

        private static byte[] Body(byte[] msg, int offset)
        {
            byte[] body = new byte[msg.Length - offset];
            Buffer.BlockCopy(msg, offset, body, 0, body.Length);
            return body;
        }

        private static bool ParseXml(byte[] msg, int offset, out XElement abstracts)
        {
            abstracts = null;
            try
            {
                abstracts = XElement.Parse(Encoding.UTF8.GetString(msg, offset, msg.Length - offset));
            }
            catch (Exception)
            {
            }
            return abstracts != null;
        }

        /// <summary>
        /// Accepts the framed form XmlDocument2ByteArray makes (or bare XML).
        /// </summary>
        protected static bool ConvertByteArray2Xml(byte[] msg, out XElement abstracts)
        {
            MessageHeaderData mhd = MessageHeaderData.Factory.Create(msg);
            return ParseXml(msg, mhd != null ? mhd.HeaderLength : 0, out abstracts);
        }

        #endregion

        #region sending

        /// <summary>
        /// Two-stage binary form: t is serialized, wrapped with CommandId in a TransportMessage,
        /// and the wrapper is framed with the header.
        /// </summary>
        protected byte[] GetByteStream<U>(U t)
        {
            TransportMessage myTransportMessage = new TransportMessage();
            myTransportMessage.Init(CommandId, SerializeMessage<U>.Object2ByteArray(t));
            return ByteArrayEncapsulation(SerializeMessage<TransportMessage>.Object2ByteArray(myTransportMessage));
        }

        protected byte[] ByteArrayEncapsulation(byte[] payload)
        {
            return Frame(messageHeader, payload);
        }

        protected byte[] XmlDocument2ByteArray(XmlDocument doc)
        {
            MessageHeaderData mhd = messageHeader;
            mhd.IsXml = true;
            return Frame(mhd, Encoding.UTF8.GetBytes(doc.OuterXml));
        }

        private static byte[] Frame(MessageHeaderData mhd, byte[] payload)
        {
            byte[] hd = mhd.ToArray(payload.Length);
            byte[] ret = new byte[hd.Length + payload.Length];
            Buffer.BlockCopy(hd, 0, ret, 0, hd.Length);
            Buffer.BlockCopy(payload, 0, ret, hd.Length, payload.Length);
            return ret;
        }

        #endregion

        #region XML helpers

        /// <summary>
        /// Makes the document and its root (level 1) element, which already holds the command id
        /// and the status.
        /// </summary>
        protected void CreateInitialXml(ref XmlDocument doc, ref XmlNode level1)
        {
            doc = new XmlDocument();
            level1 = doc.AppendChild(doc.CreateElement("Abstracts"));
            AddXmlElementLevel2(ref doc, ref level1, X_COMMAND_ID, CommandId2Str());
            AddXmlElementLevel2(ref doc, ref level1, X_STATUS, StatusResultId2Str());
        }

        /// <summary>
        /// Adds the element, or replaces the value of an element of that name already there.
        /// </summary>
        protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode level1, string name, string value)
        {
            XmlElement el = doc.CreateElement(name);
            el.AppendChild(doc.CreateTextNode(value));
            XmlNode old = level1[name];
            if (old != null)
                level1.ReplaceChild(el, old);
            else
                level1.AppendChild(el);
        }

        protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode level1, string name, int value)
        { AddXmlElementLevel2(ref doc, ref level1, name, value.ToString(CultureInfo.InvariantCulture)); }

        protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode level1, string name, long value)
        { AddXmlElementLevel2(ref doc, ref level1, name, value.ToString(CultureInfo.InvariantCulture)); }

        protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode level1, string name, decimal value)
        { AddXmlElementLevel2(ref doc, ref level1, name, value.ToString(CultureInfo.InvariantCulture)); }

        protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode level1, string name, bool value)
        { AddXmlElementLevel2(ref doc, ref level1, name, value.ToString()); }

        protected void AddXmlElementLevel2(ref XmlDocument doc, ref XmlNode level1, string name, Guid value)
        { AddXmlElementLevel2(ref doc, ref level1, name, value.ToString()); }

        protected string CommandId2Str() { return ((int)CommandId).ToString(CultureInfo.InvariantCulture); }

        protected string StatusResultId2Str() { return ((int)StatusResultId).ToString(CultureInfo.InvariantCulture); }

        /// <summary>
        /// The GetXmlValue readers throw when the element is missing or its text does not parse.
        /// </summary>
        protected string GetXmlValueString(XElement abstracts, string name) { return abstracts.Element(name).Value; }

        protected int GetXmlValueInt(XElement abstracts, string name)
        { return int.Parse(GetXmlValueString(abstracts, name), CultureInfo.InvariantCulture); }

        protected long GetXmlValueLong(XElement abstracts, string name)
        { return long.Parse(GetXmlValueString(abstracts, name), CultureInfo.InvariantCulture); }

        protected decimal GetXmlValueDecimal(XElement abstracts, string name)
        { return String2Decimal(GetXmlValueString(abstracts, name)); }

        protected bool GetXmlValueBool(XElement abstracts, string name) { return bool.Parse(GetXmlValueString(abstracts, name)); }

        protected Guid GetXmlValueGuid(XElement abstracts, string name) { return new Guid(GetXmlValueString(abstracts, name)); }

        protected static decimal String2Decimal(string value) { return decimal.Parse(value, CultureInfo.InvariantCulture); }

        protected static string InsureNotNull(string value) { return value ?? ""; }

        #endregion
    }
}

// Named in using lines of PelcoReq, PendingBuffer, PendingBuffer2, PendingFile, PingEndpointReq.
namespace ZalsaNex.Message { }
