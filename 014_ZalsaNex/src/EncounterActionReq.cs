using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// Remote command request of the encounter program: an action id and up to five string
    /// slots, each a command keyword or the argument of the slot before it.
    /// </summary>
    [Serializable]
    public class EncounterActionReq : BaseMessage<EncounterActionReq>
    {
        public string _actionId = "";
        public string _param1 = "";
        public string _param2 = "";
        public string _param3 = "";
        public string _param4 = "";
        public string _param5 = "";

        public EncounterActionReq()
        {
            CommandId = CapSureRemoteCmd.EncounterActionReqCmd;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string actionId,
            string param1, string param2, string param3, string param4, string param5)
        {
            Init(sourceEndpoint, destinationEndpoint, CapSureRemoteCmdResult.NoStatus);
            _actionId = actionId;
            _param1 = param1;
            _param2 = param2;
            _param3 = param3;
            _param4 = param4;
            _param5 = param5;
        }

        public override byte[] GetTransportByteStream() { return GetByteStream(this); }

        public override byte[] GetXml()
        {
            try
            {
                XmlDocument doc = null;
                XmlNode root = null;
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, X_ACTION, _actionId);
                AddXmlElementLevel2(ref doc, ref root, X_PARAM + "1", _param1);
                AddXmlElementLevel2(ref doc, ref root, X_PARAM + "2", _param2);
                AddXmlElementLevel2(ref doc, ref root, X_PARAM + "3", _param3);
                AddXmlElementLevel2(ref doc, ref root, X_PARAM + "4", _param4);
                AddXmlElementLevel2(ref doc, ref root, X_PARAM + "5", _param5);
                return XmlDocument2ByteArray(doc);
            }
            catch
            {
                return null;
            }
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                StatusResultId = (CapSureRemoteCmdResult)GetXmlValueInt(abstracts, X_STATUS);
                _actionId = GetXmlValueString(abstracts, X_ACTION);
                _param1 = GetXmlValueString(abstracts, X_PARAM + "1");
                _param2 = GetXmlValueString(abstracts, X_PARAM + "2");
                _param3 = GetXmlValueString(abstracts, X_PARAM + "3");
                _param4 = GetXmlValueString(abstracts, X_PARAM + "4");
                _param5 = GetXmlValueString(abstracts, X_PARAM + "5");
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
